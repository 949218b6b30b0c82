// Stands in for the Facebook SDK's Facebook.Unity namespace, which is imported but not used: a marker so the import compiles.
namespace Facebook.Unity
{
    public static class FacebookUnityMarker
    {
    }
}
