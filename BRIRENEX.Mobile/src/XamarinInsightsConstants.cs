/*
 * Holds a single API key constant named for Xamarin Insights.
 */
namespace BRIRENEX.Mobile
{
    public class XamarinInsightsConstants 
    {
        public const string APIKey = "<XAMARIN_INSIGHTS_API_KEY>";
    }
}
