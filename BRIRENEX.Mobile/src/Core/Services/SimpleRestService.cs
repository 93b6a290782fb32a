/*
 * Builds, caches and configures the HttpClient instances that the app's services use to reach
 * their REST back ends. Each client is created on first access with a 30-second timeout and
 * cookies turned off, then reused. Header changes made for one caller therefore stay on that
 * client for every later caller. Request(token, escape) rewrites the main client's Authorization
 * and ConsumerId headers before returning it. AzureRequest and CTERequest do the same for two
 * separate clients that share one base URL.
 */
using Microsoft.AppCenter.Crashes;
using MvvmCross.Base;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BRIRENEX.Mobile.Core.Services
{
	public class SimpleRestService : ISimpleRestService
	{
		#region "Constructors"
		public SimpleRestService(IMvxJsonConverter jsonConverter)
		{

		}
		#endregion

		private HttpClient _client;
		/// <summary>
		/// Created on first read and cached in _client, so every later read and every header change
		/// reaches the same instance.
		/// </summary>
		public HttpClient Client
		{
			get
			{
				if (_client != null) { return _client; }

				// UseCookies = false stops the handler from storing or sending cookies, so session
				// state travels only in the headers set through this class.
				var httpClientHandler = new ModernHttpClient.NativeMessageHandler
				{
					UseCookies = false
				};

				var client = new HttpClient(httpClientHandler);
				// Relative paths such as "tasks/5" resolve against this base address.
				client.BaseAddress = new Uri(ApplicationSettings.BaseServiceUrl);
				client.Timeout = TimeSpan.FromMilliseconds(30000);
				return _client = client;
			}
		}

		private HttpClient _clientPreAuthenticated;
		/// <summary>
		/// Kept apart from Client, so this client always has the pre-authenticating handler.
		/// </summary>
		public HttpClient ClientPreAuthenticated
		{
			get
			{
				if (_clientPreAuthenticated != null) { return _clientPreAuthenticated; }

				// Differs from Client only in setting PreAuthenticate on the handler; it is cached
				// in its own field.
				var httpClientHandler = new ModernHttpClient.NativeMessageHandler
				{
					UseCookies = false,
					PreAuthenticate=true,
					
				};

				var client = new HttpClient(httpClientHandler);
				client.BaseAddress = new Uri(ApplicationSettings.BaseServiceUrl);
				client.Timeout = TimeSpan.FromMilliseconds(30000);
				return _clientPreAuthenticated = client;
			}
		}

		private HttpClient _azureclient;
		public HttpClient AzureWebServiceClient
		{
			get
			{
				if (_azureclient != null) { return _azureclient; }

				// Uses the stock HttpClientHandler rather than the native handler, and asks for
				// JSON through a default Accept header.
				var httpClientHandler = new HttpClientHandler
				{
					UseCookies = false
				};

				var client = new HttpClient(httpClientHandler);
				client.BaseAddress = new Uri(ApplicationSettings.BaseVDBCalendarServiceUrl);
				client.Timeout = TimeSpan.FromMilliseconds(30000);
				client.DefaultRequestHeaders.Add("Accept", "application/json");
				return _azureclient = client;
			}
		}

		private HttpClient _cteclient;
		/// <summary>
		/// Shares AzureWebServiceClient's base URL but is a separate instance, so the session
		/// header set by CTERequest never replaces the Azure client's Authorization header.
		/// </summary>
		public HttpClient CTEServiceClient
		{
			get
			{
				if (_cteclient != null) { return _cteclient; }

				var httpClientHandler = new HttpClientHandler
				{
					UseCookies = false
				};

				var client = new HttpClient(httpClientHandler);
				client.BaseAddress = new Uri(ApplicationSettings.BaseVDBCalendarServiceUrl);
				client.Timeout = TimeSpan.FromMilliseconds(30000);
				client.DefaultRequestHeaders.Add("Accept", "application/json");
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				return _cteclient = client;
			}
		}

		/// <summary>
		/// Returns the shared client with whatever headers earlier calls left on it.
		/// </summary>
		public HttpClient Request()
		{
			return Client;
		}

		public HttpClient AzureRequest()
		{
			return AzureWebServiceClient;
		}
		public HttpClient CTERequest()
		{
			return CTEServiceClient;
		}

		/// <summary>
		/// Clears Authorization on Client only; the Azure and CTE clients keep theirs.
		/// </summary>
		public void RemoveSecurityToken()
		{
			Client.DefaultRequestHeaders.Authorization = null;
		}

		public void RemoveRequestHeader(string parameterName)
		{
			Client.DefaultRequestHeaders.Remove(parameterName);
		}
		/// <summary>
		/// Add appends a value, so adding a name that is already present gives that header two
		/// values. Request(string, bool) calls RemoveRequestHeader first for this reason.
		/// </summary>
		public void AddRequestHeader(string parameterName, string parameterValue)
		{
			Client.DefaultRequestHeaders.Add(parameterName, parameterValue);
		}

		/// <summary>
		/// A null or empty token leaves every header unchanged, so the last token set stays in use.
		/// Otherwise the scheme text is removed and then added back exactly once. For example,
		/// "BrirenexAuthToken ab+/c" becomes "ab+/c". With escaping it becomes "ab%2B%2Fc" and then
		/// "ab%2b%2fc", giving the header "BrirenexAuthToken ab%2b%2fc".
		/// </summary>
		public HttpClient Request(string securityToken, bool escapeData)
		{
			if (!string.IsNullOrEmpty(securityToken))
			{
				securityToken = securityToken.Replace($"{"BrirenexAuthToken"} ", "").Replace($"{"BrirenexAuthToken"}%20", "");
				if (escapeData)
				{
					securityToken = Uri.EscapeDataString(securityToken)
						.Replace("%2B", "%2b") //'+' must be downcase in the data to prevent this AggregateException Base is AuthenticationFailureException error
						.Replace("%2F", "%2f"); //'/' must be downcase in the data to prevent this 
				}
				RemoveRequestHeader("ConsumerId");
				AddRequestHeader("ConsumerId", "1");
				Client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse($"{"BrirenexAuthToken"} {securityToken}");
			}
			return Client;
		}
		/// <summary>
		/// Applies the same token rewrite as Request(string, bool), but to the Azure client and
		/// without touching ConsumerId.
		/// </summary>
		public HttpClient AzureRequest(string securityToken, bool escapeData)
		{
			if (!string.IsNullOrEmpty(securityToken))
			{
				securityToken = securityToken.Replace($"{"BrirenexAuthToken"} ", "").Replace($"{"BrirenexAuthToken"}%20", "");
				if (escapeData)
				{
					securityToken = Uri.EscapeDataString(securityToken)
						.Replace("%2B", "%2b") //'+' must be downcase in the data to prevent this AggregateException Base is AuthenticationFailureException error
						.Replace("%2F", "%2f"); //'/' must be downcase in the data to prevent this 
				}
				AzureWebServiceClient.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse($"{"BrirenexAuthToken"} {securityToken}");
			}
			return AzureWebServiceClient;
		}
		/// <summary>
		/// The session id goes into the header as-is under the X-L10X-TWSession scheme, with no
		/// stripping and no escaping. A null or empty id leaves the previous header in place.
		/// </summary>
		public HttpClient CTERequest(string sessionId, bool escapeData)
		{
			if (!string.IsNullOrEmpty(sessionId))
			{
				
				CTEServiceClient.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse($"{"X-L10X-TWSession"} {sessionId}");
			}
			return CTEServiceClient;
		}
	}
}
