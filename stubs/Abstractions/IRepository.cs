// Stand-in for the platform's data persistence library: the repository contract.
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence
{
    public interface IRepository<T>
    {
        List<T> GetAll();

        void Delete(T entry);
    }
}
