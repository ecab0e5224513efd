using Fabric.Internal.Runtime;

namespace Fabric.Runtime.Internal
{
/// @cond FabricInternal
    
internal
class Impl
{
	protected const string Name = "Fabric";
	
	
    public
    static
    Impl Make()
    {
            #if UNITY_ANDROID
                return new AndroidImpl();
            #else
                return new Impl();
            #endif
    }

    public virtual
    string Initialize()
    {
		Utils.Log(Name, "Method Initialize () is unimplemented on this platform");
        return string.Empty;
    }
}
/// @endcond
}
