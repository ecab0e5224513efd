using System;
using UnityEngine.Events;
using Trollpants.CloudOnce.CloudPrefs;
using UnityEngine;

namespace Trollpants.CloudOnce.Internal
{
    /// <summary>
    /// Platform which cloud services will be based around on current architecture.
    /// </summary>
    public enum CloudPlatform
    {
        /// <summary>
        /// NotSupported holds 0, so an unset CloudPlatform reads as unsupported.
        /// </summary>
        NotSupported,
        iOS,
        GooglePlay,
        Amazon
    }

    /// <summary>
    /// Internet connection status with each status relating to cloud capabilities.
    /// </summary>
    public enum  InternetConnectionStatus
    {
        /// <summary>
        /// Connected holds 0, so an unset status reads as connected, not disconnected.
        /// </summary>
        Connected,
        Disconnected,
        Unstable
    }

    /// <summary>
    /// Enumeration of accepted data types.
    /// </summary>
    public enum DataType : short
    {
        /// <summary>
        /// Backed by short. Member order sets the numbers, so inserting a type shifts every later
        /// value.
        /// </summary>
        Bool,
        Double,
        Float,
        Int,
        String,
        UInt
    }

    /// <summary>
    /// JSON serializable interface
    /// </summary>
    public interface IJsonSerializeable
    {
        JSONObject ToJSONObject();
    }

    /// <summary>
    /// JSON deserializable interface
    /// </summary>
    public interface IJsonDeserializable
    {
        void FromJSONObject(JSONObject jsonObject);
    }

    /// <summary>
    /// Cloud value interface used for values which are cached locally, and can be saved and loaded.
    /// </summary>
    public interface IPersistent
    {
        /// <summary>
        /// These act on the locally cached value: Flush writes it out, Load reads it back, Reset
        /// clears it.
        /// </summary>
        void Flush();
        void Load();
        void Reset();
    }
}
