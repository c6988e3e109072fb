// Stand-in for the platform's mapping library: maps on Mapster, properties copied by name.
using Mapster;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    public class MapperResolver : IMapperResolver
    {
        public T Map<T>(object source) => source.Adapt<T>();
    }
}
