/*
 * Holds the REST service and path names for CTE calls, and builds the JSON request body for them.
 * GetCTEHttpContent serializes only the method and parameters of a CTEHelpers into an object with
 * those two keys.
 */
using System.Net.Http;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Models;
using Xamarin;
using MvvmCross.Plugin.Json;
using System.Net.Http.Headers;
using Microsoft.AppCenter.Crashes;

namespace BRIRENEX.Mobile.Services
{
    public class CTEService : ICTEService
    {
        #region Fields
        private readonly ISimpleRestService _simpleRestService;
        private const  string _getCTEDataFormat = "GetCTEJobData";
        private readonly string ctesessionFormat = "ctesessionapi/";
        private readonly string ctecollectionFormat = "cteapi/";
        private readonly string cteMasterUserAPIMethod = "log_in";
        private readonly string cteBRIRENEXUserAPIMethod = "clone";
        private readonly string ctecollectionAPIMethod = "collection_get";
        #endregion

        public CTEService(ISimpleRestService simpleRestService)
        {
            _simpleRestService = simpleRestService;
        }

        public HttpContent GetCTEHttpContent(CTEHelpers request)
        {
            var jsonConverter = new MvxJsonConverter();
            string type = "application/json";
            HttpContent content = new StringContent(jsonConverter.SerializeObject(new { method = request.method, parameters = request.parameters }));
          
            // Replaces StringContent's default text/plain type. The new header has no charset
            // parameter, but StringContent still encodes the body as UTF-8.
            content.Headers.ContentType = new MediaTypeHeaderValue(type);

            return content;
        }
    }
}
