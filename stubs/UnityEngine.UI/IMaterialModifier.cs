// Stands in for UnityEngine.UI.IMaterialModifier; the stand-in's graphics never rebuild a material, so nothing calls it.
namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }
}
