/*
 * Platform-specific client hooks: loading player stats through a native API client handle with a
 * status-code callback, and creating the platform configuration and a token client.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        void GetPlayerStats(
            IntPtr apiClient,
            Action<CommonStatusCodes, PlayGamesLocalUser.PlayerStats> callback);

        PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(bool reset);
    }
}
