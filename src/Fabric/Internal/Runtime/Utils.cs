/*
 * Sends a kit-tagged debug message to the Android log through JNI, and does nothing on any other
 * platform.
 */
using UnityEngine;

namespace Fabric.Internal.Runtime
{
/// @cond FabricInternal
    
public
static
class Utils
{
	public 
	static
	void Log(string kit, string message)
	{
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		// we are on Android
		AndroidJavaClass jniLog = new AndroidJavaClass ("android.util.Log");
		jniLog.CallStatic<int>("d", kit, message);
	}
}

/// @endcond
}
