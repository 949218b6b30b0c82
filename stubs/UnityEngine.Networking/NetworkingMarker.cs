// Stands in for the UnityEngine.Networking namespace, which is imported but not used: a marker so the import compiles.
namespace UnityEngine.Networking
{
    public static class NetworkingMarker
    {
    }
}
