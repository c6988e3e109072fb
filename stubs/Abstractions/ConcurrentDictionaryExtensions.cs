// Stand-in for the platform's abstractions library: the AddOrUpdate(key, value) extension.
using System.Collections.Concurrent;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Extensions
{
    public static class ConcurrentDictionaryExtensions
    {
        public static void AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary.AddOrUpdate(key, value, (existingKey, existingValue) => value);
        }
    }
}
