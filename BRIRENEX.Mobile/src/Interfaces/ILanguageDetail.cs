/*
 * Exposes two language strings: a general one and one for the app.
 */
namespace BRIRENEX.Mobile.Interfaces
{
    public interface ILanguageDetail
    {
        string GetLanguage();
        string GetAppLanguage();
    }
}
