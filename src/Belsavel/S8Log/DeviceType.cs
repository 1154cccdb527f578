/*
 * Identifies the device platform family: Apple, Android or Amazon.
 */
namespace Belsavel.S8Log
{
    public enum DeviceType
    {
        DeviceApple,
        DeviceAndroid,
        DeviceAmazon
    }
}
