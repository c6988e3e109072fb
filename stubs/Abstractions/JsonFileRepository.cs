// Stand-in for the platform's data persistence library: a repository that keeps all entries of
// a type in one JSON file, <folder>/<type name>s.json; a missing file is an empty store.
using Braroro.Elvovia.Libs.Serialization;
using System;
using System.Collections.Generic;
using System.IO;

namespace Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence
{
    public class JsonFileRepository<T> : IRepository<T>
    {
        private readonly string path;
        private readonly IJsonSerializer serializer;

        public JsonFileRepository(string folder, IJsonSerializer serializer)
        {
            this.path = Path.Combine(folder ?? throw new ArgumentNullException(nameof(folder)), typeof(T).Name.ToLowerInvariant() + "s.json");
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        public List<T> GetAll() => File.Exists(this.path) ? this.serializer.Deserialize<List<T>>(File.ReadAllText(this.path)) ?? new List<T>() : new List<T>();

        public void Delete(T entry)
        {
            var entries = GetAll();
            var serialized = this.serializer.Serialize(entry);
            var index = entries.FindIndex(stored => this.serializer.Serialize(stored) == serialized);
            if (index >= 0)
            {
                entries.RemoveAt(index);
                Save(entries);
            }
        }

        public void Save(List<T> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.path));
            File.WriteAllText(this.path + ".tmp", this.serializer.Serialize(entries));
            File.Move(this.path + ".tmp", this.path, true);
        }
    }
}
