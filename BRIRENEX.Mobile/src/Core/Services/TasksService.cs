/*
 * Calls the task endpoints of the main REST service to list tasks, fetch one, and accept or reject
 * one. Each method gets the shared client from ISimpleRestService with the token applied, sends
 * one GET or POST and awaits the response. It then reports the outcome through callbacks rather
 * than a return value. A success status has its JSON body deserialized and handed to
 * successAction. A failure status or a thrown exception becomes a new Exception passed to
 * errorAction, and thrown exceptions are also sent to App Center Crashes. A 401 always arrives as
 * the message "Reauthenticate", which callers can test to trigger a new login.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Core.Services
{
	public class TasksService : ITasksService
	{
		private readonly ISimpleRestService _simpleRestService;
		/// <summary>
		/// Accept and reject are POSTs to "tasks/{id}/Accept" and "tasks/{id}/Reject"; a single
		/// task is a GET of "tasks/{id}".
		/// </summary>
		private readonly string taskAcceptFormat = "tasks/{0}/Accept";
		private readonly string taskFormat = "tasks/{0}";
		/// <summary>
		/// OData-style paging query. With Top 20, Skip 40 and OrderBy "Created desc" it yields
		/// "tasks/current?$top=20&amp;$skip=40&amp;$orderby=Created
		/// desc&amp;$inlinecount=allpages&amp;external=false". The values are inserted by
		/// string.Format with no encoding of their own.
		/// </summary>
		private readonly string taskAcceptListFormat = "tasks/current?$top={0}&$skip={1}&$orderby={2}&$inlinecount=allpages&external=false";
		/// <summary>
		/// Same paging query as taskAcceptListFormat but on "tasks" instead of "tasks/current".
		/// </summary>
		private readonly string taskListFormat = "tasks?$top={0}&$skip={1}&$orderby={2}&$inlinecount=allpages&external=false";
		private readonly string taskRejectFormat = "tasks/{0}/Reject";

		public TasksService(ISimpleRestService simpleRestService)
		{
			_simpleRestService = simpleRestService;
		}

		/// <summary>
		/// The returned Task completes after exactly one of the two callbacks has run. Exceptions
		/// thrown inside the callbacks are caught by the handlers below as well.
		/// </summary>
		public async Task GetTaskListAsync(string securityToken, Pager pager, Action<TaskListResult> successAction, Action<Exception> errorAction)
		{
			try
			{
				HttpResponseMessage response;
				// The timed block covers only preparing the request and awaiting the response;
				// status handling and parsing happen after the timer is disposed.
				using (Xamarin.Insights.TrackTime("webAPI/GetTaskListAsync"))
				{

					// Passing true escapes the token; this call also rewrites the shared client's
					// Authorization and ConsumerId headers for every later user of that client.
					var request = _simpleRestService.Request(securityToken, true);
					response = await request.GetAsync(string.Format(
					taskListFormat, pager.Top, pager.Skip, pager.OrderBy));
				}

				// The listed codes get their own messages; any other failure status is reported as
				// "<status>(401-404)", and only a success status goes to the default branch.
				switch (response.StatusCode)
				{

					case System.Net.HttpStatusCode.NotFound:
					case System.Net.HttpStatusCode.RequestTimeout:
					case System.Net.HttpStatusCode.InternalServerError:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					// Unauthorized must stay above the guarded case, or the guard would match 401
					// first and report a status text instead of "Reauthenticate".
					case System.Net.HttpStatusCode.Unauthorized:
						errorAction(new Exception("Reauthenticate"));
						break;
					case System.Net.HttpStatusCode _ when !response.IsSuccessStatusCode:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					default:
						// The body is read by blocking on ReadAsStringAsync and parsed with
						// Newtonsoft into TaskListResult.
						var result = JsonConvert.DeserializeObject<TaskListResult>(response.Content.ReadAsStringAsync().Result);
						successAction(result);

						break;
				}
			}
			catch (System.Net.WebException  wex) {
				var properties = new Dictionary<string, string>
				{
				 {"Source file", wex.InnerException+"-"+wex.Message+"-"+wex.StackTrace },
				 { "Method name", "public async Task GetTaskListAsync(string securityToken, Pager pager,Action<TaskListResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(wex, properties);
				// The caller gets only fixed text here; the exception details go to the crash
				// report.
				errorAction(new Exception($"Network Error: when try to retrieve the tasks list."));
			}
			catch (HttpRequestException hre){
				var properties = new Dictionary<string, string>
				{
				 {"Source file", hre.InnerException+"-"+hre.Message+"-"+hre.StackTrace },
				 { "Method name", "public async Task GetTaskListAsync(string securityToken, Pager pager,Action<TaskListResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(hre, properties);
				// Every HttpRequestException gets this same fixed message, whatever its actual
				// cause.
				errorAction(new Exception("Error: NameResolutionFailure"));
			}
			catch (Exception ex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", ex.InnerException+"-"+ex.Message+"-"+ex.StackTrace },
				 { "Method name", "public async Task GetTaskListAsync(string securityToken, Pager pager,Action<TaskListResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(ex, properties);
				// The format string has no placeholders, so ex.Message is not included; only the
				// fixed text reaches the caller.
				errorAction(new Exception(string.Format("Service Error: The connection to service failed", ex.Message, "")));
			}
		}

		/// <summary>
		/// Same flow and status mapping as GetTaskListAsync, applied to the current-tasks query.
		/// </summary>
		public async Task GetAcceptTaskListAsync(string securityToken, Pager pager, Action<TaskListResult> successAction, Action<Exception> errorAction)
		{
			try
			{
				HttpResponseMessage response;
				using (Xamarin.Insights.TrackTime("webAPI/GetAcceptTaskListAsync"))
				{

					var request = _simpleRestService.Request(securityToken, true);
					response = await request.GetAsync(string.Format(
					taskAcceptListFormat, pager.Top, pager.Skip, pager.OrderBy));
				}
				switch (response.StatusCode)
				{
					case System.Net.HttpStatusCode.NotFound:
					case System.Net.HttpStatusCode.RequestTimeout:
					case System.Net.HttpStatusCode.InternalServerError:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					case System.Net.HttpStatusCode.Unauthorized:
						errorAction(new Exception("Reauthenticate"));
						break;
					case System.Net.HttpStatusCode _ when !response.IsSuccessStatusCode:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					default:
						var result = JsonConvert.DeserializeObject<TaskListResult>(response.Content.ReadAsStringAsync().Result);
						successAction(result);

						break;
				}
			}
			catch (System.Net.WebException wex)
			{
				// Unlike GetTaskListAsync, the crash report here carries only the stack trace
				// under "Source file".
				var properties = new Dictionary<string, string>
				{
				 {"Source file", wex.StackTrace },
				 { "Method name", "public async Task GetAcceptTaskListAsync(string securityToken, Pager pager,Action<TaskListResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(wex, properties);

				errorAction(new Exception(string.Format("Network Error: when try to retrieve the tasks list.", wex.Message)));
			}
			catch (HttpRequestException hre)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", hre.StackTrace },
				 { "Method name", "public async Task GetAcceptTaskListAsync(string securityToken, Pager pager,Action<TaskListResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(hre, properties);
				errorAction(new Exception("Error: NameResolutionFailure"));
			}
			catch (Exception ex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", ex.StackTrace },
				 { "Method name", "public async Task GetAcceptTaskListAsync(string securityToken, Pager pager,Action<TaskListResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(ex, properties);
				errorAction(new Exception(string.Format("Service Error: The connection to service failed", ex.Message, "")));
			}
		}

		/// <summary>
		/// Parses the body as a single Models.Task. There is no HttpRequestException clause, so
		/// such failures reach the general handler and its "Service Error" text.
		/// </summary>
		public async Task GetTaskAsync(long id, string securityToken, Action<Models.Task> successAction, Action<Exception> errorAction)
		{
			try
			{
				HttpResponseMessage response;
				using (Xamarin.Insights.TrackTime("webAPI/GetTaskAsync"))
				{

					var request = _simpleRestService.Request(securityToken, true);
					response = await request.GetAsync(string.Format(
					taskFormat, id));
				}
				switch (response.StatusCode)
				{
					case System.Net.HttpStatusCode.NotFound:
					case System.Net.HttpStatusCode.RequestTimeout:
					case System.Net.HttpStatusCode.InternalServerError:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					case System.Net.HttpStatusCode.Unauthorized:
						errorAction(new Exception("Reauthenticate"));
						break;
					case System.Net.HttpStatusCode _ when !response.IsSuccessStatusCode:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					default:
						var result = JsonConvert.DeserializeObject<Models.Task>(response.Content.ReadAsStringAsync().Result);
						successAction(result);

						break;
				}
			}
			catch (System.Net.WebException wex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", wex.StackTrace },
				 { "Method name", "public async Task GetTaskAsync(long id, string securityToken, Action<Models.Task> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(wex, properties);
				errorAction(new Exception(string.Format("Network Error: when try to display task.", wex.Message, id)));
			}
			catch (Exception ex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", ex.StackTrace },
				 { "Method name", "public async Task GetTaskAsync(long id, string securityToken, Action<Models.Task> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(ex, properties);
				errorAction(new Exception(string.Format("Service Error: The connection to service failed", ex.Message, id)));
			}
		}

		/// <summary>
		/// subscriberId is used as the security token. The POST carries an empty body labelled
		/// application/json.
		/// </summary>
		public async Task RejectTaskAsync(long id, string subscriberId, Action<TaskRejectedResult> successAction, Action<Exception> errorAction)
		{
			try
			{
				HttpResponseMessage response;
				using (Xamarin.Insights.TrackTime("webAPI/RejectTaskAsync"))
				{

					var request = _simpleRestService.Request(subscriberId, true);
					response = await request.PostAsync(string.Format(
					taskRejectFormat, id), new StringContent(string.Empty, Encoding.UTF8, "application/json"));
				}
				// A failure status that is not listed here, such as 500 or 408, is reported as
				// "<status>(401-404)" before the default branch.
				switch (response.StatusCode)
				{
					case System.Net.HttpStatusCode.Unauthorized:
						errorAction(new Exception("Reauthenticate"));
						break;
					case System.Net.HttpStatusCode.Conflict:
						errorAction(new Exception("Service Information: This task is not available for rejection(409)"));
						break;
					case System.Net.HttpStatusCode.NotFound:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					case System.Net.HttpStatusCode _ when !response.IsSuccessStatusCode:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					default:
						// The body must be a JSON string literal, for example "\"Rejected\"" gives
						// "Rejected" as the Message. A JSON object would make
						// DeserializeObject<string> throw, which ends in the general catch.
						var result = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
						var rejected = new Models.TaskRejectedResult { Message = result };
						successAction(rejected);

						break;
				}
			}
			catch (System.Net.WebException wex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", wex.StackTrace },
				 { "Method name", "public async Task RejectTaskAsync(long id, string subscriberId, Action<TaskRejectedResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(wex, properties);
				errorAction(new Exception(string.Format("Network Error: when try to reject the task.", wex.Message, id)));
			}
			catch (Exception ex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", ex.StackTrace },
				 { "Method name", "public async Task RejectTaskAsync(long id, string subscriberId, Action<TaskRejectedResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(ex, properties);
				errorAction(new Exception(string.Format("Service Error: The connection to service failed", ex.Message, id)));
			}
		}

		/// <summary>
		/// Mirrors RejectTaskAsync against the Accept endpoint. A 409 here means another user has
		/// already accepted the task.
		/// </summary>
		public async Task AcceptTaskAsync(long id, string subscriberId, Action<TaskAcceptedResult> successAction, Action<Exception> errorAction)
		{
			try
			{
				HttpResponseMessage response;
				using (Xamarin.Insights.TrackTime("webAPI/AcceptTaskAsync"))
				{

					var request = _simpleRestService.Request(subscriberId, true);
					response = await request.PostAsync(string.Format(
					taskAcceptFormat, id), new StringContent(string.Empty, Encoding.UTF8, "application/json"));
				}
				switch (response.StatusCode)
				{
					case System.Net.HttpStatusCode.Unauthorized:
						errorAction(new Exception("Reauthenticate"));
						break;
					case System.Net.HttpStatusCode.Conflict:
						errorAction(new Exception("Service Information: This task has already been accepted by another user(409)"));
						break;
					case System.Net.HttpStatusCode.NotFound:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					case System.Net.HttpStatusCode _ when !response.IsSuccessStatusCode:
						errorAction(new Exception(string.Format("{0}(401-404)", response.StatusCode)));
						break;
					default:
						// As in RejectTaskAsync, the body is read as a JSON string and wrapped as
						// the result's Message.
						var result = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
						var accepted = new Models.TaskAcceptedResult { Message = result };
						successAction(accepted);

						break;
				}
			}
			catch (System.Net.WebException wex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", wex.StackTrace },
				 { "Method name", "public async Task AcceptTaskAsync(long id, string subscriberId, Action<TaskAcceptedResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(wex, properties);
				errorAction(new Exception(string.Format("Network Error: when try to accept the task.", wex.Message, id)));
			}
			catch (Exception ex)
			{
				var properties = new Dictionary<string, string>
				{
				 {"Source file", ex.StackTrace },
				 { "Method name", "public async Task AcceptTaskAsync(long id, string subscriberId, Action<TaskAcceptedResult> successAction,Action<Exception> errorAction)" },
				};
				Crashes.TrackError(ex, properties);
				// The id argument is not in the message text because the format string has no
				// placeholders.
				errorAction(new Exception(string.Format("Service Error: The connection to service failed", ex.Message, id)));
			}
		}
	}
}
