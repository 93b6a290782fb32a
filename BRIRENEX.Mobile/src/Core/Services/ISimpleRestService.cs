/*
 * Supplies HttpClient instances for plain, Azure and CTE requests, each with an overload taking a
 * token or session id plus an escape flag.
 */
using System.Net.Http;

namespace BRIRENEX.Mobile.Core.Services
{
    public interface ISimpleRestService
    {
        HttpClient Request(string securityToken, bool escapeData);
        HttpClient Request();
        void RemoveSecurityToken();
        HttpClient AzureRequest();
        HttpClient AzureRequest(string securityToken, bool escapeData);
        HttpClient CTERequest();
        HttpClient CTERequest(string sessionId, bool escapeData);
    }
}
