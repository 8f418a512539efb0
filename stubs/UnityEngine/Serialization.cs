// Stand-in for Unity's namespace UnityEngine.Serialization (engine absent): the game only imports it.
namespace UnityEngine.Serialization
{
	internal static class SerializationPlaceholder { }
}
