// Stand-in for the platform's data model library: the statuses of a traffic detector.
namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public enum WellKnownTrafficDetectorStatusType
    {
        Unknown,
        OK,
        KO
    }
}
