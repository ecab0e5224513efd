/*
 * Wraps the login-stage server calls. Each method hands NetMsg a path, its callbacks and arguments
 * given as alternating name and value strings. Config and CheckPlayerExists use GetWithoutAuth,
 * while the others use NetMsg.Send. Player adds its own error handler, which follows a server
 * redirect and repeats the call before the caller's error callback is reached.
 */
using System;
using UnityEngine;

internal static class LoginMessages
{
	public static void Config(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
        NetMsg.GetWithoutAuth("config", success, error,
            "client_version", BuildVersion.ClientVersion,
            "platform_folder", AssetBundleManager.GetPlatformFolderForAssetBundles().ToString());
	}

    public static void Player(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // Sends locale, device, graphics, CPU and screen details. utc_offset is the local offset
        // from UTC in whole minutes, truncated toward zero, so UTC+5:30 gives 330 and UTC-8 gives
        // -480.
        NetMsg.Send("player", false, success,
            (NetMsg.Response response) =>
        {
            // A 421 Misdirected Request carries the server to use in its body. Every other failure
            // goes to the caller's error callback unchanged.
            if (TalreRia.WebRequestUtil.GetStatusCode(response.rawRequest) == TalreRia.Net.HttpStatusCode.MisdirectedRequest)
            {
                string hint = response.rawRequest.text;
                // The body replaces the server setting, with the save_redirect flag passed
                // through, so the repeated call below targets it.
                global::Config.SetString("server", hint, global::Config.GetBool("save_redirect"));

                // Repeats the request with the same callbacks, so the caller sees only the last
                // attempt's outcome. Each further 421 repeats it again.
                Player(success, error);
            }
            else
            {
                error(response);
            }
        },
        "lang", LanguageManager.ISOCodeFromSystemLanguage(Application.systemLanguage).ToString(),
        "lang_ctx", "ISO6391",
        "utc_offset", ((int)(DateTime.Now - DateTime.UtcNow).TotalMinutes).ToString(),
        "platform", Application.platform.ToString(),    
        "device_type", SystemInfo.deviceType.ToString(),
        "device_name", SystemInfo.deviceName.ToString(),
        "device_model", SystemInfo.deviceModel.ToString(),
        "device_osversion", SystemInfo.operatingSystem.ToString(),
        "device_mem_onboard", SystemInfo.systemMemorySize.ToString(),
        "gfx_device_id", SystemInfo.graphicsDeviceID.ToString(),
        "gfx_device_name", SystemInfo.graphicsDeviceName,
        "gfx_vendor", SystemInfo.graphicsDeviceVendor,
        "gfx_vendor_id", SystemInfo.graphicsDeviceVendorID.ToString(),
        "gfx_version", SystemInfo.graphicsDeviceVersion.ToString(),
        "gfx_memory", SystemInfo.graphicsMemorySize.ToString(),
        "gfx_shader_level", SystemInfo.graphicsShaderLevel.ToString(),
        "cpu_processor_count", SystemInfo.processorCount.ToString(),
        "cpu_processor_type", SystemInfo.processorType.ToString(),
        "screen_size_inches", ScreenUtl.ScreenSizeInches.ToString(),
        "client_version", BuildVersion.ClientVersion,
        "gaid", SingletonMonoBehaviour<AdvertisingIdentifierService, CreateOnRequest>.instance.Identifier
        );
    }

    public static void CheckPlayerExists(long dbid, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // The id becomes part of the path, so dbid 42 gives player/exists/42, and no other
        // arguments are sent.
        NetMsg.GetWithoutAuth(string.Format("player/exists/{0}", dbid.ToString()), success, error);
    }

    public static void MergeAccount(string playerToken, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Send("player/merge", true, success, error,
            "player_token", playerToken);
    }

    public static void PlayerInspect(int playerId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Send(string.Format("player/inspect/{0}", playerId.ToString()), false, success, error);
    }
}
