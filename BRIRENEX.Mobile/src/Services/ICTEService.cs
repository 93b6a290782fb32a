using System.Net.Http;
using BRIRENEX.Mobile.Models;

namespace BRIRENEX.Mobile.Services
{
    /// <summary>
    /// Builds the request bodies for the CTE endpoints.
    /// </summary>
    public interface ICTEService
    {
        HttpContent GetCTEHttpContent(CTEHelpers request);
    }
}
