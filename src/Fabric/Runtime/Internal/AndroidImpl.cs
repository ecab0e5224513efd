/*
 * Android version of Impl whose Initialize returns the string produced by a static JNI call on the
 * Java FabricInitializer class.
 */
using UnityEngine;

namespace Fabric.Runtime.Internal
{
/// @cond FabricInternal
    
internal
class AndroidImpl : Impl
{
	static readonly AndroidJavaClass FabricInitializer =
	            new AndroidJavaClass("io.fabric.unity.android.FabricInitializer");

    public override
    string Initialize()
    {
        return FabricInitializer.CallStatic<string>("JNI_InitializeFabric");
    }
}
/// @endcond
}
