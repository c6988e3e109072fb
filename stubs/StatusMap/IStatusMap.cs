// Stand-in for the platform's status map library: the status map contract.
namespace Braroro.Elvovia.TC.Libs.StatusMap
{
    public interface IStatusMap
    {
        IAssetStatusMap Asset { get; }
    }
}
