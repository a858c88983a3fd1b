// Stand-in for Unity's UnityEngine.Pool.ObjectPool (stubs/Unity): plain, only the members BraviLor calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        T Get();
        void Release(T element);
    }

    public class ObjectPool<T> : IObjectPool<T> where T : class
    {
        readonly Stack<T> _stack = new();
        readonly Func<T> _create;
        readonly Action<T> _onGet, _onRelease, _onDestroy;
        readonly int _maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            // collectionCheck is ignored, so releasing an element twice pushes it twice, where
            // Unity's pool throws when that check is on.
            _create = createFunc; _onGet = actionOnGet; _onRelease = actionOnRelease; _onDestroy = actionOnDestroy; _maxSize = maxSize;
        }

        public T Get()
        {
            var element = _stack.Count == 0 ? _create() : _stack.Pop();
            _onGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            _onRelease?.Invoke(element);
            if (_stack.Count < _maxSize) _stack.Push(element);
            else _onDestroy?.Invoke(element);
        }
    }
}
