/*
 * Anything that can render itself as a byte array.
 */
namespace Belsavel.Core
{
    public interface ISerializableByteArray
    {
        byte[] Serialize();
    }
}
