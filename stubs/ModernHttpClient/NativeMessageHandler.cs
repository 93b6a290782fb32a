// Stand-in for ModernHttpClient: the native handler is the framework's HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
