/*
 * Observer of a single named property, receiving each new value, completion or an error.
 */
using System;

namespace Belsavel.Core
{
    public interface IPropertyObserver<T>
    {
        string GetObservedProperty();

        void OnNext(T value, object propertyValue);

        void OnCompleted();

        void OnError(Exception exception);
    }
}
