// Stand-in for the platform's data model library: a key and its value.
namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class Parameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
