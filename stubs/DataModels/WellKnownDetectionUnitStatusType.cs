// Stand-in for the platform's data model library: the statuses of a detection unit.
namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public enum WellKnownDetectionUnitStatusType
    {
        Unknown,
        Online,
        Ofline
    }
}
