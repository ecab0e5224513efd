// Stand-in for a CloudOnce cloud provider: no service and no sign-in; storage is PlayerPrefs.
using UnityEngine;
using UnityEngine.Events;

namespace Trollpants.CloudOnce.Internal.Providers
{
	public class LocalCloudProvider : ICloudProvider
	{
		readonly LocalCloudStorage mStorage = new LocalCloudStorage();

		public event UnityAction OnSignedIn;
		public event UnityAction OnSignInFailed;
		public event UnityAction OnInitializeComplete;
		public event UnityAction OnShutDown;
		public event UnityAction<bool> OnCloudSaveComplete;
		public event UnityAction<bool> OnCloudLoadComplete;
		public event UnityAction<string[]> OnNewCloudValues;
		public event UnityAction OnPlayerImageDownloaded;
		public event UnityAction<bool> OnStartupComplete;
		public event UnityAction<bool> OnLoadComplete;
		public event UnityAction<bool> OnSaveComplete;

		public string ServiceName
		{
			get { return "Local"; }
		}

		public string PlayerID
		{
			get { return ""; }
		}

		public string PlayerDisplayName
		{
			get { return ""; }
		}

		public Texture2D PlayerImage
		{
			get { return null; }
		}

		public bool IsSignedIn
		{
			get { return false; }
		}

		public bool CloudSaveEnabled
		{
			get { return false; }
		}

		public Interval AutoLoadInterval { get; set; }

		public GenericLeaderboardsWrapper Leaderboards
		{
			get { return null; }
		}

		public GenericAchievementsWrapper Achievements
		{
			get { return null; }
		}

		public ICloudStorageProvider Storage
		{
			get { return mStorage; }
		}

		/// <summary>Nothing to connect to: initialising completes at once.</summary>
		public void Initialize(bool activateCloudSave = true)
		{
			// This ignores activateCloudSave and signs in to nothing. It raises
			// OnInitializeComplete at once, and nothing here ever raises OnSignedIn or
			// OnStartupComplete.
			if (OnInitializeComplete != null)
			{
				OnInitializeComplete();
			}
		}

		public void ShutDown()
		{
			if (OnShutDown != null)
			{
				OnShutDown();
			}
		}
	}
}
