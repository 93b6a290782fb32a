// Stand-in for the Azure Mobile Services client: InvokeApiAsync posts JSON to <uri>api/<name> over HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices
{
    public static class CurrentPlatform
    {
        public static void Init() { }
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpResponseMessage response) : base(message)
        {
            Response = response;
        }

        public HttpResponseMessage Response { get; }
    }

    public class MobileServiceClient
    {
        private static readonly HttpClient Http = new HttpClient();

        public MobileServiceClient(string applicationUrl, string applicationKey)
        {
            ApplicationUri = new Uri(applicationUrl);
            ApplicationKey = applicationKey;
        }

        public Uri ApplicationUri { get; }
        public string ApplicationKey { get; }

        /// <summary>A reply that is not a success raises MobileServiceInvalidOperationException.</summary>
        public async Task<U> InvokeApiAsync<T, U>(string apiName, T body, HttpMethod method, IDictionary<string, string> parameters)
        {
            var request = new HttpRequestMessage(method, new Uri(ApplicationUri, "api/" + apiName))
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            request.Headers.Add("X-ZUMO-APPLICATION", ApplicationKey);
            var response = await Http.SendAsync(request).ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new MobileServiceInvalidOperationException(string.IsNullOrEmpty(content) ? response.ReasonPhrase : content, response);
            return JsonConvert.DeserializeObject<U>(content);
        }
    }
}
