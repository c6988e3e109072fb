// Stand-in for the platform's serialization library: the JSON serializer contract.
namespace Braroro.Elvovia.Libs.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize<T>(T value);

        T Deserialize<T>(string json);
    }
}
