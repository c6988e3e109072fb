/*
 * Empty implementation of IOmniaServerRestClient, registered as a singleton by Program.
 */
namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Rest
{
    public class OmniaServerRestClient : IOmniaServerRestClient
    {
    }
}
