namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Rest
{
    /// <summary>
    /// The tasks take a REST client of the server and call nothing on it.
    /// </summary>
    public interface IOmniaServerRestClient
    {
    }
}
