// Stand-in for the platform's adapter utilities: the outcome of a ping.
namespace Braroro.Elvovia.TC.Omnia.Adapters.Utils
{
    public enum PingerStatus
    {
        Online,
        Offline
    }
}
