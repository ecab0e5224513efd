// Stand-in for the engine's device queries (Screen, SystemInfo): a 1280x720 desktop window, and this machine's own facts where .NET knows them.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public enum NPOTSupport
	{
		None = 0,
		Restricted = 1,
		Full = 2
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static Resolution currentResolution
		{
			// In windowed mode Unity gives the desktop's resolution here, while this stub echoes
			// Screen's size with a fixed 60 Hz.
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			// Unity applies the change when the current frame ends. Here width, height and
			// fullScreen change at once, and the refresh rate is ignored.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		static string sProcessorType;

		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// This is the runtime's memory budget in megabytes, which can be below the physical RAM
		/// that Unity reports.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		/// <summary>The CPU's model name from /proc/cpuinfo, or the architecture.</summary>
		public static string processorType
		{
			get
			{
				if (sProcessorType == null)
				{
					sProcessorType = RuntimeInformation.ProcessArchitecture.ToString();
					try
					{
						foreach (string line in File.ReadLines("/proc/cpuinfo"))
						{
							if (line.StartsWith("model name", StringComparison.Ordinal))
							{
								sProcessorType = line.Substring(line.IndexOf(':') + 1).Trim();
								break;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				return sProcessorType;
			}
		}

		public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.OpenGLCore; } }
		public static string graphicsDeviceName { get { return "Stand-in OpenGL Device"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL 4.5"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static bool graphicsMultiThreaded { get { return true; } }
		public static int graphicsShaderLevel { get { return 50; } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
		public static bool supportsRenderToCubemap { get { return true; } }
	}
}
