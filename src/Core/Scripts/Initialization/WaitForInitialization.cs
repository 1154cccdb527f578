/*
 * Lets a Unity coroutine wait until each IInitializable in a list has either initialized or
 * failed. Unity calls MoveNext once per frame while this is yielded, and the wait ends when
 * MoveNext returns false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Belsavel.Core.Initialization
{
    public class WaitForInitialization : IEnumerator
    {
        List<IInitializable> _initializables;
       
        public WaitForInitialization(List<IInitializable> initializables)
        {
            _initializables = initializables;
        }
       
        public bool MoveNext()
        {
            // Walks backward so RemoveAt doesn't shift entries not yet checked. The list is the
            // caller's own object, so the caller sees it shrink.
            for (int i = _initializables.Count - 1; i >= 0; i--)
            {
                if (_initializables[i].IsInitialized || _initializables[i].InitializedFailed)
                {
                    _initializables.RemoveAt(i);
                }
            }
            return !_initializables.IsEmpty();
        }
       
        public void Reset()
        {
        }
       
        public object Current
        {
            get
            {
                return null;
            }
        }
    }
}
