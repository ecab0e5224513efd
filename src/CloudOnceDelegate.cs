using Trollpants.CloudOnce;

/// <summary>
/// CloudOnce glue. The cloud provider is started on the first look at IsCloudInitialized, which
/// stays false until the provider reports that it has finished initialising.
/// </summary>
public static class CloudOnceDelegate
{
	private static bool initRequested = false;
	private static bool initComplete = false;

	public static bool IsCloudInitialized
	{
		get
		{
			if (!initRequested)
			{
				initRequested = true;
				Cloud.Provider.OnInitializeComplete += OnInitializeComplete;
				Cloud.Provider.Initialize();
			}
			return initComplete;
		}
	}

	private static void OnInitializeComplete()
	{
		initComplete = true;
	}
}
