/// @cond FabricInternal
using Fabric.Runtime;
using UnityEngine;

// Scene hook for initializing Fabric for various Unity deployment targets

namespace Fabric.Internal
{
    /// <summary>
    /// Declares no members, so attaching it runs no code itself.
    /// </summary>
    public
    class FabricInit : MonoBehaviour
    {
    }
}
/// @endcond
