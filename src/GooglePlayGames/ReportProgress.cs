/*
 * Callback type for reporting progress on an ID, with the outcome returned as a bool through a
 * callback.
 */
using System;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
