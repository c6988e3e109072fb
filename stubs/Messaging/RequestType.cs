// Stand-in for the platform's messaging library: the kinds of request.
namespace Braroro.Elvovia.TC.Libs.Messaging
{
    public enum RequestType
    {
        InsertOrAppend,
        Replace
    }
}
