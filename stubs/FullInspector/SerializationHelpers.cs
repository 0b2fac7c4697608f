// Stand-in for Full Inspector's FullInspector.SerializationHelpers (see DESIGN.md).
namespace FullInspector
{
    public static class SerializationHelpers
    {
        public static string SerializeToContent<T, TSerializer>(T value) where TSerializer : BaseSerializer, new()
        {
            return new TSerializer().Serialize(typeof(T), value);
        }

        public static T DeserializeFromContent<T, TSerializer>(string content) where TSerializer : BaseSerializer, new()
        {
            return (T)new TSerializer().Deserialize(typeof(T), content);
        }
    }
}
