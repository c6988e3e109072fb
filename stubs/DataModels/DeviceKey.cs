// Stand-in for the platform's data model library: the key of a kind of device, equal by value.
namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public record DeviceKey(AssetType Type, string Name);
}
