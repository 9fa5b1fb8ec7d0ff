/*
 * Object pool that builds Count objects on the first Get, hands them out through Get and takes
 * them back through Remove. Subclasses supply New to build an object, Init to prepare it when it
 * is checked out and Reset to clear it when it comes back. Checked-out objects are kept in a list
 * and idle ones in a FIFO queue, so returned objects are reused in the order they came back.
 */
using System;
using System.Collections.Generic;

namespace Libs.Unity
{
    public abstract class Pool<T> : IPool<T> where T : class
    {
        protected abstract T New();
        protected abstract void Init(T obj);
        protected abstract void Reset(T obj);
        public bool Extend = true;
        private readonly List<T> _used = new List<T>();
        private readonly Queue<T> _unused = new Queue<T>();
        /// <summary>
        /// Delays building the initial objects until the first Get, so the base constructor never
        /// calls New.
        /// </summary>
        private bool first = true;
        protected Pool(bool extend, int defaultSize)
        {
            Extend = extend;
            Count = defaultSize;
        }
        public int Count { get; private set; }

        public T Get()
        {
            if (first)
            {
                for (var i = 0; i < Count; i++)
                {
                    _unused.Enqueue(New());
                }
                first = false;
            }
            // With Extend false and defaultSize 2, two Gets succeed and a third throws until an
            // object is Removed.
            if (_unused.Count == 0)
            {
                if (Extend)
                {
                    _unused.Enqueue(New());
                    Count += 1;
                }
                else
                {
                    throw new Exception("No Object!");
                }
            }
            var item =  _unused.Dequeue();
            Init(item);
            _used.Add(item);

            return item;
        }

        public void Remove(T obj)
        {
            // Matches by reference. An object that is not checked out, including one already
            // returned, is ignored.
            var item = _used.Find(obj1 => obj1 == obj);
            if (item != null)
            {
                Reset(item);
                _used.Remove(item);
                _unused.Enqueue(item);
            }
        }
    }
}
