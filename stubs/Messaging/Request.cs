// Stand-in for the platform's messaging library: a request and what it carries.
namespace Braroro.Elvovia.TC.Libs.Messaging
{
    public class Request
    {
        public RequestType Type { get; set; }
        public object Content { get; set; }
    }
}
