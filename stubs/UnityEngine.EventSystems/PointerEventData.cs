// Stands in for UnityEngine.EventSystems.PointerEventData; no member is read, the host passes a new one.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
