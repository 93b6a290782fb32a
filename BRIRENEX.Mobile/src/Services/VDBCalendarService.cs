/*
 * Wraps five REST calls for vendor calendar availability: an access check, listing, adding,
 * updating and deleting entries. Each method awaits one request from
 * _simpleRestService.AzureRequest(token, true), timed inside a Xamarin.Insights.TrackTime scope.
 * It then maps the status code to a call of successAction or errorAction instead of returning a
 * value. A 401 always produces an errorAction with the text "Reauthenticate". Any exception,
 * whether from the network, JSON parsing or a callback itself, goes to App Center Crashes and is
 * reported through errorAction as a generic connection failure.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.Models;
using System.Net.Http;
using System.Text;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Helpers;
using MvvmCross.Plugin.Json;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace BRIRENEX.Mobile.Services
{
    public class VDBCalendarService : IVDBCalendarService
    {
        /// <summary>
        /// Source of the authorised HTTP clients; injected once and used by every call.
        /// </summary>
        readonly ISimpleRestService _simpleRestService;
        /// <summary>
        /// {0} is the GetUsername result for the credential's user name, sent as part of a GET
        /// path.
        /// </summary>
        readonly string vendorCheckAvailabilityFormat = "CheckVdbAccess/{0}/access";
        /// <summary>
        /// Listing, adding and updating use fixed paths; the user name travels in the JSON body
        /// instead.
        /// </summary>
        readonly string vendorAvailabilityListFormat = "GetCalendarData";
        readonly string vendorAddAvailability = "InsertCalendarData";
        readonly string vendorUpdateAvailability = "UpdateCalendarData";
        /// <summary>
        /// {0} is the user name and {1} the availability id, e.g. user u1 and id 42 give
        /// DeleteCalendarData/u1/availability/42.
        /// </summary>
        readonly string vendorDeleteAvailabilityFormat = "DeleteCalendarData/{0}/availability/{1}";
  
        public VDBCalendarService(ISimpleRestService simpleRestService)
        {
            _simpleRestService = simpleRestService;
        }

        /// <summary>
        /// Requires a non-null credential with Username and Token; a null there throws inside the
        /// try and comes back as the generic failure.
        /// </summary>
        public async Task CheckVendorAvailabilityAccessAsync(UserCredential userCredential, Action<bool> successAction, Action<Exception> errorAction)
        {
            try
            {
                HttpResponseMessage response;
                // The TrackTime scope encloses only the body building and the awaited request, not
                // the status handling below.
                using(Xamarin.Insights.TrackTime("webAPI/CheckVendorAvailabilityAccessAsync"))
                {
                    var userRequest = new MvxJsonConverter().SerializeObject(new {Username = userCredential.Username} );
                    response = await _simpleRestService
                                        .AzureRequest(userCredential.Token, true)
                                        .GetAsync(string.Format(vendorCheckAvailabilityFormat, userCredential.Username.GetUsername()));
                }

                // 404, 408 and 500 count as no access rather than errors, so the caller gets
                // false; among status codes, only 401 reaches errorAction.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.NotFound:
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.InternalServerError:
                        successAction(false);
                        break;
                    case HttpStatusCode.Unauthorized:
                        errorAction(new Exception("Reauthenticate"));
                        break;
                    // Every other code, including 403, parses the body as a JSON boolean such as
                    // true; a body that is not one throws and lands in the catch, which reports a
                    // connection failure.
                    default:
                        successAction(JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result));
                        break;
                }

            }
            catch (Exception ex)
            {
                // The "Source file" entry holds the exception's stack trace, and the method name
                // is a fixed string.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {    { "Source file", ex.StackTrace },
                    { "Method name", "public async Task CheckVendorAvailabilityAccessAsync(UserCredential userCredential, Action<bool> successAction, Action<Exception> errorAction)" }
                });
                // If successAction itself threw, errorAction runs after it, so the caller can see
                // both callbacks.
                errorAction(new Exception($"Service Error: The connection to service failed"));
            }
        }

		/// <summary>
		/// Returns nothing useful; the parsed list or an error reaches the caller only through the
		/// callbacks.
		/// </summary>
		public async Task GetVendorAvailabilityListAsync(UserCredential userCredential, Action<VendorAvailabilityListResult> successAction, Action<Exception> errorAction)
        {
			try
		    {
                // Writes the GetUsername result back onto the caller's credential, so the change
                // stays visible after this call and is applied again on the next one.
                userCredential.Username = userCredential.Username.GetUsername();
                HttpResponseMessage response;
                string userRequest;
                using(Xamarin.Insights.TrackTime("webAPI/GetVendorAvailabilityListAsync"))
                {
                    // The body holds only the user name, e.g. {"Username":"u1"}.
                    userRequest = new MvxJsonConverter().SerializeObject(new {Username = userCredential.Username} );
                    response = await _simpleRestService
                                .AzureRequest(userCredential.Token, true)
                                .PostAsync(vendorAvailabilityListFormat, new StringContent(userRequest, Encoding.UTF8, "application/json"));
                }

				switch (response.StatusCode)
				{
					// Timeout and server error produce the status name plus the literal
					// "(401-404)", e.g. "InternalServerError(401-404)".
					case HttpStatusCode.RequestTimeout:
					case HttpStatusCode.InternalServerError:
						errorAction(new Exception($"{response.StatusCode}(401-404)"));
						break;
                    
					// Unlike the access check, 403 and 404 are errors here, each with its own
					// ErrorMessage text.
					case HttpStatusCode.Forbidden:
						errorAction(new Exception(ErrorMessage.VDBAccessDeniedMessage));
						break;
					case HttpStatusCode.NotFound:
						errorAction(new Exception(ErrorMessage.VDBUserNotExistMessage));
						break;
					case HttpStatusCode.Unauthorized:
                        errorAction(new Exception("Reauthenticate"));
						break;
					// Any unlisted code, such as 400 or 502, is treated as success and
					// deserialized; an error body that is not JSON throws into the catch.
					default:
						// The body is read by blocking on .Result inside the async method.
						successAction(JsonConvert.DeserializeObject<VendorAvailabilityListResult>(response.Content.ReadAsStringAsync().Result));

						break;
				}

		    }
		    catch (Exception ex)
		    {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {    { "Source file", ex.StackTrace },
                    { "Method name", "public async Task GetVendorAvailabilityListAsync(string userName, string securityToken, Action<Models.VendorAvailabilityListResult> successAction, Action<Exception> errorAction)" }
                });
			    errorAction(new Exception($"Service Error: The connection to service failed"));
		    }
		}

        public async Task AddVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility, Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction)
        {
            try
            {
                // Overwrites UserName on the caller's object with the credential's converted name
                // before serializing, so the body carries that name rather than whatever the
                // object held.
                vendorAvailibility.UserName = userCredential.Username.GetUsername();
                HttpResponseMessage response;
                string userRequest;
                using(Xamarin.Insights.TrackTime("webAPI/AddVendorAvailabilityListAsync"))
                {
                    // Seven named fields are sent; AvailabilityId is included even when adding,
                    // with whatever value the caller's object holds.
                    userRequest = new MvxJsonConverter().SerializeObject(new {AvailabilityId = vendorAvailibility.AvailabilityId, EventTitle = vendorAvailibility.EventTitle,
                        EventDescription = vendorAvailibility.EventDescription, EventStart = vendorAvailibility.EventStart, EventEnd = vendorAvailibility.EventEnd,
                        GlobalEvent = vendorAvailibility.GlobalEvent, UserName = vendorAvailibility.UserName} );
                    // POST for a new entry; the update call sends the same body with PUT.
                    response = await _simpleRestService.AzureRequest(userCredential.Token, true).PostAsync(vendorAddAvailability, new StringContent(userRequest, Encoding.UTF8, "application/json"));

                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.InternalServerError:
                        errorAction(new Exception($"{response.StatusCode}(401-404)"));
                        break;
                    case HttpStatusCode.Forbidden:
                        errorAction(new Exception(ErrorMessage.VDBAccessDeniedMessage));
                        break;
                    case HttpStatusCode.NotFound:
                        errorAction(new Exception(ErrorMessage.VDBUserNotExistMessage));
                        break;
                    case HttpStatusCode.Unauthorized:
                        errorAction(new Exception("Reauthenticate"));
                        break;
                    default:
                        // The body is parsed as a JSON string, so a body of "ok" in quotes yields
                        // the Message ok.
                        successAction(new VendorAvailabilityResult { Message = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result) });
                        break;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {    { "Source file", ex.StackTrace },
                    { "Method name", "public async Task AddVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility, Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction)" }
                });
                // Same reporting as the other methods: tracked in Crashes, then one generic error
                // message.
                errorAction(new Exception($"Service Error: The connection to service failed"));
            }
        }

        public async Task UpdateVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility, Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction)
        {
            try
            {
                // Same write-back of the converted user name as in adding, done before the body is
                // built.
                vendorAvailibility.UserName = userCredential.Username.GetUsername();
                HttpResponseMessage response;
                string userRequest;
                using(Xamarin.Insights.TrackTime("webAPI/UpdateVendorAvailabilityListAsync"))
                {
                    userRequest = new MvxJsonConverter().SerializeObject(new {AvailabilityId = vendorAvailibility.AvailabilityId, EventTitle = vendorAvailibility.EventTitle,
                        EventDescription = vendorAvailibility.EventDescription, EventStart = vendorAvailibility.EventStart, EventEnd = vendorAvailibility.EventEnd,
                        GlobalEvent = vendorAvailibility.GlobalEvent, UserName = vendorAvailibility.UserName} );
                    // The path carries no id; AvailabilityId in the body is the only identifier
                    // sent.
                    response = await _simpleRestService.AzureRequest(userCredential.Token, true).PutAsync(vendorUpdateAvailability, new StringContent(userRequest, Encoding.UTF8, "application/json"));

                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.InternalServerError:
                        // Status mapping matches the add call, including the "(401-404)" suffix on
                        // 408 and 500.
                        errorAction(new Exception($"{response.StatusCode}(401-404)"));
                        break;
                    case HttpStatusCode.Forbidden:
                        errorAction(new Exception(ErrorMessage.VDBAccessDeniedMessage));
                        break;
                    case HttpStatusCode.NotFound:
                        errorAction(new Exception(ErrorMessage.VDBUserNotExistMessage));
                        break;
                    case HttpStatusCode.Unauthorized:
                        errorAction(new Exception("Reauthenticate"));
                        break;
                    default:
                        successAction(new VendorAvailabilityResult { Message = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result) });
                        break;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {    { "Source file", ex.StackTrace },
                    { "Method name", "public async Task UpdateVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility, Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction)" }
                });
                errorAction(new Exception($"Service Error: The connection to service failed"));
            }
        }
     

		public async Task DeleteVendorAvailabilityListAsync(UserCredential userCredential, int availibilityId, Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction)
        {
            try
            {
                HttpResponseMessage response;
                using(Xamarin.Insights.TrackTime("webAPI/DeleteVendorAvailabilityListAsync"))
                {
                    // No body is sent; the user name and id go in the path, and unlike add and
                    // update the caller's objects are not modified.
                    response = await _simpleRestService.AzureRequest(userCredential.Token, true).DeleteAsync(string.Format(vendorDeleteAvailabilityFormat, userCredential.Username.GetUsername(), availibilityId));

                }

                // Same status mapping as add and update; success parses the body as a JSON string
                // message.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.InternalServerError:
                        errorAction(new Exception($"{response.StatusCode}(401-404)"));
                        break;
                    case HttpStatusCode.Forbidden:
                        errorAction(new Exception(ErrorMessage.VDBAccessDeniedMessage));
                        break;
                    case HttpStatusCode.NotFound:
                        errorAction(new Exception(ErrorMessage.VDBUserNotExistMessage));
                        break;
                    case HttpStatusCode.Unauthorized:
                        errorAction(new Exception("Reauthenticate"));
                        break;
                    default:
                        successAction(new VendorAvailabilityResult { Message = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result) });
                        break;
                }

            }
			catch (Exception ex)
            {
                // Reported with a fixed method-name string, then turned into the generic
                // connection failure.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {    { "Source file", ex.StackTrace },
                    { "Method name", "public async Task DeleteVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility, Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction)" }
                });
				errorAction(new Exception($"Service Error: The connection to service failed"));
            }
        }
    }
}
