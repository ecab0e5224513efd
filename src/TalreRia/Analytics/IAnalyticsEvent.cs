/*
 * Shape of an analytics event: an op code and a payload dictionary built on request.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreRia.Analytics
{
    public interface IAnalyticsEvent
    {
        string OpCode { get; }
        Dictionary<string, object> Payload();
    }
}
