using System;
using System.Reflection;
using Fabric.Runtime.Internal;
using UnityEngine;

#if UNITY_IPHONE || UNITY_ANDROID
    using Impl = Fabric.Runtime.Internal.Impl;
#endif

namespace Fabric.Runtime
{
/// Provides C# bindings for the Fabric kits supported in this release of the
/// Unity Plugin.
///
/// In addition to managed bindings, this runtime is designed to perform `pay-for-play'
/// initialization of Fabric kits. That is, it will no-op if there are no included
/// bindings.
///
public class Fabric
{
    private
    static
    readonly Impl impl = Impl.Make();

    /// Initializes Fabric for the application
    public
    static
    void Initialize()
    {
        var methods = impl.Initialize();
        if (string.IsNullOrEmpty(methods))
        {
            return;
        }

        // Pay-for-play model initialization
        var methodList = methods.Split(',');
        foreach (var method in methodList)
        {
            Fabric.Initialize(method);
        }
    }

    /// @cond FabricInternal
    internal
    static
    void Initialize(string kitMethod)
    {
        var lastDot = kitMethod.LastIndexOf('.');
        var className = kitMethod.Substring(0, lastDot);
        var methodName = kitMethod.Substring(lastDot+1);

        var type = Type.GetType(className);
        if (type is System.Type == false)
        {
            // Type isn't available
            return;
        }

        var initMethod = type.GetMethod(methodName, BindingFlags.Static |
                                                    BindingFlags.NonPublic |
                                                    BindingFlags.Public);
        if (initMethod == null)
        {
            // Method isn't available
            return;
        }

        object target = typeof(ScriptableObject).IsAssignableFrom(type) ?
                        ScriptableObject.CreateInstance(type) :
                        Activator.CreateInstance(type);

        if (target == null)
        {
            // Object create impossible
            return;
        }

        initMethod.Invoke(target, new object[]{});
    }
    /// @endcond
}
}
