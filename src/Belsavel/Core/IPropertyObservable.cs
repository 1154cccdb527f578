/*
 * Lets an observer subscribe to one property's changes and returns a disposable handle.
 */
using System;

namespace Belsavel.Core
{
    public interface IPropertyObservable<T>
    {
        IDisposable Subscribe(IPropertyObserver<T> observer);
    }
}
