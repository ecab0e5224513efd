using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using PubNubMessaging.Core;

namespace PubNubMessaging.Core
{
    /// <summary>
    /// Test hook contract with three read-write properties; no behaviour is defined here.
    /// </summary>
    public interface IPubnubUnitTest
    {
        /// <summary>
        /// This contract sets no starting value, so implementers choose what the flag begins as.
        /// </summary>
        bool EnableStubTest
        {
            get;
            set;
        }
        /// <summary>
        /// A plain string; this contract does not reject null or empty names.
        /// </summary>
        string TestClassName
        {
            get;
            set;
        }
        /// <summary>
        /// Read together with TestClassName to pick out a single test case.
        /// </summary>
        string TestCaseName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Interface for pluggable JSON library
    /// </summary>
    public interface IJsonPluggableLibrary
    {
        /// <summary>
        /// Checks if a JSON string is an array
        /// </summary>
        /// <param name="jsonString">String to ckeck</param>
        /// <returns>True if an array</returns>
        bool IsArrayCompatible(string jsonString);

        /// <summary>
        /// Checks if a JSON string is a dictionary
        /// </summary>
        /// <param name="jsonString">String to ckeck</param>
        /// <returns>True if a dictionary</returns>
        bool IsDictionaryCompatible(string jsonString);

        /// <summary>
        /// Serialize an object into JSON string
        /// </summary>
        /// <param name="objectToSerialize">Object to serialize</param>
        /// <returns>JSON string out of the serializer</returns>
        string SerializeToJsonString(object objectToSerialize);

        /// <summary>
        /// Deserialize JSON string to generic list of object
        /// </summary>
        /// <param name="jsonString">JSON string to deserialize</param>
        /// <returns>List of serialized objects</returns>
        List<object> DeserializeToListOfObject(string jsonString);

        /// <summary>
        /// Deserialize JSON string to generic object
        /// </summary>
        /// <param name="jsonString">JSON string to deserialize</param>
        /// <returns>Object as a result of deserialization</returns>
        object DeserializeToObject(string jsonString);

        /// <summary>
        /// Deserialize JSON string to generic dictionary of object
        /// </summary>
        /// <param name="jsonString">JSON string to deserialize</param>
        /// <returns>Dictionary as a result of deserialization</returns>
        IDictionary<string, object> DeserializeToDictionaryOfObject(string jsonString);
    }

    /// <summary>
    /// CurrentRequestType is enum class to identify the request type on the respone queue/buffer 
    /// </summary>
    public enum CurrentRequestType
    {
        /// <summary>
        /// Heartbeart request will use this option to set the current request type in the queue
        /// </summary>
        Heartbeat,

        /// <summary>
        /// PresenceHeartbeat request will use this option to set the current request type in the queue
        /// </summary>
        PresenceHeartbeat,

        /// <summary>
        /// Subscribe request will use this option to set the current request type in the queue
        /// </summary>
        Subscribe,

        /// <summary>
        /// NonSubscribe request will use this option to set the current request type in the queue
        /// </summary>
        NonSubscribe
    }

    /// <summary>
    /// CallbackType is the enum type used across the messaging. This will identify the response type for the callback subscriber
    /// </summary>
    public enum CallbackType
    {
        /// <summary>
        /// CallbackType.Success type will be used for success message
        /// </summary>
        Success,

        /// <summary>
        /// CallbackType.Message type will be used for the new messages recieved from the Subscriber channels/groups
        /// </summary>
        Message,

        /// <summary>
        /// CallbackType.Connect type will be used for connection opened for the Subscriber channels/groups
        /// </summary>
        Connect,

        /// <summary>
        /// CallbackType.Error type will be used to report any errors
        /// </summary>
        Error,

        /// <summary>
        /// CallbackType.Disconnect type will be used to report disconnections after an attempt to disconnect from Subscriber channels/groups
        /// </summary>
        Disconnect,

        /// <summary>
        /// CallbackTypeWildcard type will be used to transmit the messages received from a wildcard subscriber
        /// </summary>
        Wildcard
    }

    /// <summary>
    /// Enumeration for Pubnub message severity
    /// </summary>
    public enum PubnubErrorSeverity
    {
        /// <summary>
        /// Severity critical will affect pubnub messaging operation.
        /// </summary>
        Critical = 1,
        /// <summary>
        /// Severity warning is a configuration error. Request will automatically cancel
        /// </summary>
        Warn = 2,
        /// <summary>
        /// Severity info is information only.
        /// </summary>
        Info = 3
    }

    /// <summary>
    /// Identifies message source
    /// </summary>
    public enum PubnubMessageSource
    {
        /// <summary>
        /// Message is from server
        /// </summary>
        Server,
        /// <summary>
        /// Message is from client
        /// </summary>
        Client
    }

    /// <summary>
    /// Used for PushType service
    /// </summary>
    public enum PushTypeService
    {
        /// <summary>
        /// No notification service
        /// </summary>
        None,
        /// <summary>
        /// MPNS
        /// </summary>
        MPNS,
        /// <summary>
        /// WNS
        /// </summary>
        WNS,
        /// <summary>
        /// GCM
        /// </summary>
        GCM,
        /// <summary>
        /// APNS
        /// </summary>
        APNS
    }
}
