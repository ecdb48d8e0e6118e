/*
 * Keeps a last-in-first-out stack capped at a fixed size, dropping the oldest item when a push
 * would exceed the cap. Items sit in a linked list with the newest at the front, so Push and Pop
 * work at the head and trimming works at the tail.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Core.Collections.Generic
{
    public class BoundedStack<T>
    {
        private readonly int _maxSize;
        private readonly LinkedList<T> _list = new LinkedList<T>();

        public BoundedStack( int maxSize )
        {
            if ( maxSize <= 0 )
                throw new ArgumentException( "Max size must be positive" );
            _maxSize = maxSize;
        }

        public void Push( T item )
        {
            _list.AddFirst( item );
            // Trims only after adding, so with a max size of 3 holding C, B, A, pushing D leaves
            // D, C, B.
            if ( _list.Count > _maxSize )
                _list.RemoveLast();
        }

        public T Pop()
        {
            if ( _list.Count == 0 )
                throw new InvalidOperationException( "Stack is empty" );
            var result = _list.First.Value;
            _list.RemoveFirst();
            return result;
        }

        public void Clear() { _list.Clear(); }

        public int Count { get { return _list.Count; } }

        /// <summary>
        /// The maximum number of items allowed in the stack
        /// </summary>
        public int MaxSize { get { return _maxSize; } }
    }
}
