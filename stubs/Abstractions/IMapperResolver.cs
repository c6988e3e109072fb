// Stand-in for the platform's mapping library: the mapper contract.
namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    public interface IMapperResolver
    {
        T Map<T>(object source);
    }
}
