/*
 * Task operations that report through callbacks. The list, accepted-list and single-task fetches
 * take a security token, while accept and reject take a subscriber id. Results go to successAction
 * and exceptions to errorAction. Task is aliased to the threading type, so the model appears as
 * Models.Task.
 */
using System;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Core.Services
{
    public interface ITasksService
    {
        Task GetTaskListAsync(string securityToken, Pager pager, Action<TaskListResult> successAction, Action<Exception> errorAction);
        Task GetAcceptTaskListAsync(string securityToken, Pager pager, Action<TaskListResult> successAction, Action<Exception> errorAction);
        Task GetTaskAsync(long id, string securityToken, Action<Models.Task> successAction, Action<Exception> errorAction);
        Task RejectTaskAsync(long id, string subscriberId, Action<TaskRejectedResult> successAction, Action<Exception> errorAction);
        Task AcceptTaskAsync(long id, string subscriberId, Action<TaskAcceptedResult> successAction, Action<Exception> errorAction);
    }
}
