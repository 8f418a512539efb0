// Stand-in for the namespace Parameter, which the story scene imports (`using Parameter;`) but takes
// nothing from; a namespace exists in a compiled library only through a type in it.
namespace Parameter
{
    internal static class NamespaceMarker
    {
    }
}
