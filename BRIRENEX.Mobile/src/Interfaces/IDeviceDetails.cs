/*
 * Reports the running platform and whether the device is a phone or a tablet.
 */
namespace BRIRENEX.Mobile.Interfaces
{
    public interface IDeviceDetails
    {
        Platform Platform { get; }
        DeviceType DeviceType { get; }
    }

    public enum Platform 
    {
        Droid, WP8, iOS,
        ws, wp81
    }

    public enum DeviceType
    {
        Phone, Tablet
    }
}
