/*
 * Generic contract for objects configured by passing a value of type T to Configure.
 */
namespace Belsavel.Core
{
    public interface IConfigurable<T>
    {
        void Configure(T config);
    }
}
