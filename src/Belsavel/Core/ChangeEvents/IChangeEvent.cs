/*
 * Contract for change events: each exposes the ChangeEventMessage it carries and can be serialized
 * to bytes through ISerializableByteArray.
 */
namespace Belsavel.Core.ChangeEvents
{
    public interface IChangeEvent : ISerializableByteArray
    {
        ChangeEventMessage ChangeEventMessage { get; }
    }
}
