// Stand-in for Cysharp's UniTask (Cysharp.Threading.Tasks): a small replacement on Task; delays and frames count the frames of UnityEngine.PlayerLoop.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task _task;
        public UniTask(Task task) => _task = task;
        internal Task Task => _task ?? Task.CompletedTask;
        public TaskAwaiter GetAwaiter() => Task.GetAwaiter();

        public static readonly UniTask CompletedTask = default;

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

        // Counts Time.deltaTime from the frame after the call, as UniTask's DelayPromise does.
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // ignoreTimeScale and delayTiming are ignored and the scaled Time.deltaTime is always
            // summed, where UniTask sums the unscaled delta time when ignoreTimeScale is true.
            float seconds = (float)delayTimeSpan.TotalSeconds, elapsed = 0;
            var first = Time.frameCount;
            return OnFrames(() => Time.frameCount != first && (elapsed += Time.deltaTime) >= seconds, cancellationToken);
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var first = Time.frameCount;
            var n = 0;
            return OnFrames(() => Time.frameCount != first && ++n >= delayFrameCount, cancellationToken);
        }

        public static UniTask Yield() => DelayFrame(1);

        public static UniTask WhenAll(params UniTask[] tasks) => new(Task.WhenAll(tasks.Select(t => t.Task)));
        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => new(Task.WhenAll(tasks.Select(t => t.Task)));

        // Completes in the PlayerLoop.Updating of the frame where done() is true; continuations awaiting on the main thread run there at once.
        internal static UniTask OnFrames(Func<bool> done, CancellationToken ct)
        {
            if (ct.IsCancellationRequested) return new(Task.FromCanceled(ct));
            var tcs = new TaskCompletionSource<bool>();
            CancellationTokenRegistration reg = default;
            Action tick = null;
            tick = () =>
            {
                if (!done()) return;
                PlayerLoop.Updating -= tick;
                reg.Dispose();
                tcs.TrySetResult(true);
            };
            PlayerLoop.Updating += tick;
            if (ct.CanBeCanceled) reg = ct.Register(() => { PlayerLoop.Updating -= tick; tcs.TrySetCanceled(ct); });
            return new(tcs.Task);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> _task;
        public UniTask(Task<T> task) => _task = task;
        public UniTask(T result) => _task = System.Threading.Tasks.Task.FromResult(result);
        internal Task<T> Task => _task ?? System.Threading.Tasks.Task.FromResult(default(T));
        public TaskAwaiter<T> GetAwaiter() => Task.GetAwaiter();
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task) => Observe(task.Task);
        public static void Forget<T>(this UniTask<T> task) => Observe(task.Task);

        // As UniTask's unobserved exception handler: logged, cancellations ignored.
        internal static void Log(Exception e)
        {
            if (e is not OperationCanceledException) Debug.LogException(e);
        }

        static void Observe(Task t) => t.ContinueWith(x => { foreach (var e in x.Exception.InnerExceptions) Log(e); },
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }

    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder _b;
        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => new(_b.Task);
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => _b.Start(ref sm);
        public void SetStateMachine(IAsyncStateMachine sm) => _b.SetStateMachine(sm);
        public void SetResult() => _b.SetResult();
        public void SetException(Exception e) => _b.SetException(e);
        public void AwaitOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine => _b.AwaitOnCompleted(ref a, ref sm);
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine => _b.AwaitUnsafeOnCompleted(ref a, ref sm);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> _b;
        public static AsyncUniTaskMethodBuilder<T> Create() => default;
        public UniTask<T> Task => new(_b.Task);
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => _b.Start(ref sm);
        public void SetStateMachine(IAsyncStateMachine sm) => _b.SetStateMachine(sm);
        public void SetResult(T result) => _b.SetResult(result);
        public void SetException(Exception e) => _b.SetException(e);
        public void AwaitOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine => _b.AwaitOnCompleted(ref a, ref sm);
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine => _b.AwaitUnsafeOnCompleted(ref a, ref sm);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder _b;
        public static AsyncUniTaskVoidMethodBuilder Create() => default;
        public UniTaskVoid Task => default;
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => _b.Start(ref sm);
        public void SetStateMachine(IAsyncStateMachine sm) => _b.SetStateMachine(sm);
        public void SetResult() => _b.SetResult();
        public void SetException(Exception e) { UniTaskExtensions.Log(e); _b.SetResult(); }
        public void AwaitOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine => _b.AwaitOnCompleted(ref a, ref sm);
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine => _b.AwaitUnsafeOnCompleted(ref a, ref sm);
    }
}

namespace Cysharp.Threading.Tasks.Linq
{
}
