// Stand-in for the platform's data model library: the asset types.
namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public enum AssetType
    {
        AR442,
        DC_CYCLOM_6,
        DetectionUnit,
        Detector
    }
}
