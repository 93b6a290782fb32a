/*
 * Contract returning the app version as a string.
 */
namespace BRIRENEX.Mobile.Interfaces
{
    public interface IVersionDetail
    {
        string GetAppVersion();
    }
}
