// Stand-in for UniTask's Unity integrations (Cysharp.Threading.Tasks): awaiting a UnityWebRequestAsyncOperation and DOTween tweens.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public enum TweenCancelBehaviour { Kill }

    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequestException(UnityWebRequest request) : base(request.error) => UnityWebRequest = request;
    }

    public static class UnityAsyncExtensions
    {
        // As UniTask: resumes on the main thread; a failed request throws UnityWebRequestException.
        public static TaskAwaiter<UnityWebRequest> GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => Wait(asyncOperation).GetAwaiter();

        static async Task<UnityWebRequest> Wait(UnityWebRequestAsyncOperation op)
        {
            await op.Task;
            var r = op.webRequest;
            if (r.result != UnityWebRequest.Result.Success) throw new UnityWebRequestException(r);
            return r;
        }
    }

    public static class DOTweenAsyncExtensions
    {
        // Completes when the tween is killed (also on completion); cancellation kills the tween, as TweenCancelBehaviour.Kill does.
        public static UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill, CancellationToken cancellationToken = default)
        {
            if (!tween.IsActive()) return UniTask.CompletedTask;
            if (cancellationToken.IsCancellationRequested) { tween.Kill(); return new(Task.FromCanceled(cancellationToken)); }
            var tcs = new TaskCompletionSource<bool>();
            var reg = cancellationToken.Register(() => tween.Kill());
            tween.Killed += () => { reg.Dispose(); tcs.TrySetResult(true); };
            return new(tcs.Task);
        }

        public static UniTask WithCancellation(this Tween tween, CancellationToken cancellationToken) => ToUniTask(tween, TweenCancelBehaviour.Kill, cancellationToken);
    }
}
