// Stand-in for the platform's data model library: a plain parameter.
namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class SimpleParameter : Parameter
    {
    }
}
