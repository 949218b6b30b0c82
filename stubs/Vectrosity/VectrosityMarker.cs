// Stands in for the Vectrosity line-drawing library's namespace, which is imported but not used: a marker so the import compiles.
namespace Vectrosity
{
    public static class VectrosityMarker
    {
    }
}
