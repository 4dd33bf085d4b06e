/*
 * An empty MonoBehaviour with no members, so adding it gives a GameObject no behaviour.
 */
namespace FENTATRA.House.Core.CustomBehaviour
{
    public class IgnoreForReflectionProbeAssign : UnityEngine.MonoBehaviour
    {
    }
}
