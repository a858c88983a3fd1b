// Stand-in for Unity's UnityEngine.AsyncOperation (stubs/Unity): Task (the stand-in's own) completes with the operation; the UniTask stand-in awaits it.
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public Task Task { get; protected set; } = Task.CompletedTask;
    }
}
