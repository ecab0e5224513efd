using UnityEngine;
using System.Collections;

/// <summary>
/// MultiResDisplay - attach this to each display camera
///
/// Records the initial resolution on Awake and scales it down to the
/// target density when enabled or when the target density changes.
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu("AlvaTra/Graphics/MultiResDisplay")]
public class MultiResolutionDisplay : MonoBehaviour
{
	private bool m_Initial_FullScreen = false;
	private int m_Initial_Width = 0;
	private int m_Initial_Height = 0;
	private int m_Initial_Refresh = 0;
	private int m_Initial_DPI = 0;

	public enum ETargetDensity
	{
		/// <summary>
		/// This member has the value 0, so a nonzero DPI always exceeds it. That is why
		/// ShouldScaleResolution also tests for it by name.
		/// </summary>
		DontChangeResolution,
		TargetMax120dpi = 120,
		TargetMax160dpi = 160,
		TargetMax200dpi = 200,
		TargetMax240dpi = 240,
		TargetMax280dpi = 280,
		TargetMax320dpi = 320,
		TargetMax400dpi = 400,
		TargetMax480dpi = 480,
	};
	public static ETargetDensity DefaultDensity = ETargetDensity.TargetMax240dpi;

	[Header("Reduce display resolution to match target DPI")]
	public ETargetDensity _TargetDensity = DefaultDensity;
	public ETargetDensity m_PrevTargetDensity = DefaultDensity;

	[System.Diagnostics.Conditional("FALSE")]
	protected static void Log( string format, params object[] args )
	{
	}

	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	protected static void LogError( string format, params object[] args )
	{
		UnityEngine.Debug.LogErrorFormat( format, args );
	}
	
	private System.Collections.IEnumerator m_Pending_Coroutine;
	IEnumerator Internal_SetResolutionCoroutine( int nNewWidth, int nNewHeight, bool bNewFullScreen, int nNewRefresh )
	{
		UnityEngine.Screen.SetResolution( nNewWidth, nNewHeight, bNewFullScreen, nNewRefresh );

		// After setting the resolution, wait till the end of the current frame.
		// This is important to ensure that the change in resolution has actually
		// taken effect.
		yield return new WaitForEndOfFrame();
	}
	IEnumerator Internal_SetResolution( int nNewWidth, int nNewHeight, bool bNewFullScreen, int nNewRefresh )
	{
		// Only one resolution change is in flight at a time. A newer request stops the older
		// coroutine before it starts its own.
		if ( m_Pending_Coroutine != null )
		{
			StopCoroutine( m_Pending_Coroutine );
		}

		m_Pending_Coroutine = Internal_SetResolutionCoroutine
		(
			nNewWidth,
			nNewHeight,
			bNewFullScreen,
			nNewRefresh
		);

		yield return StartCoroutine( m_Pending_Coroutine );
	}

	IEnumerator Internal_ScaleResolution()
	{
		if (!ShouldScaleResolution())
		{
			yield break;
		}

		int nTargetDensity = (int) _TargetDensity;

		bool bNewFullScreen = m_Initial_FullScreen;
		int nNewRefresh = m_Initial_Refresh;
		// Integer math scales each side by target/initial DPI, for example 1440 * 240 / 480 = 720.
		// ShouldScaleResolution has already made m_Initial_DPI larger than the target, so the
		// divisor is never zero here.
		int nNewWidth = (m_Initial_Width * nTargetDensity) / m_Initial_DPI;
		int nNewHeight = (m_Initial_Height * nTargetDensity) / m_Initial_DPI;

		yield return StartCoroutine( Internal_SetResolution( nNewWidth, nNewHeight, bNewFullScreen, nNewRefresh ) );
	}

	IEnumerator Internal_RestoreResolution()
	{
		// This always goes back to the values recorded in Awake, even if ScaleResolution never
		// ran.
		yield return StartCoroutine( Internal_SetResolution( m_Initial_Width, m_Initial_Height, m_Initial_FullScreen, m_Initial_Refresh ) );
	}
	
	/// <summary>
	/// Returns true if the conditions are satisfied to scale resolution, otherwise false.
	/// </summary>
	/// <returns>
	/// True if the resolution should be scaled.
	/// </returns>
	public bool ShouldScaleResolution()
	{
		// A device that reports 0 dpi never scales, because the target is never below 0. This
		// check also guards the division in Internal_ScaleResolution.
		return (((int) m_Initial_DPI > (int) _TargetDensity) &&
			(_TargetDensity != ETargetDensity.DontChangeResolution));
	}

	public void ScaleResolution()
	{
		StartCoroutine( Internal_ScaleResolution() );
	}

	public void RestoreResolution()
	{
		StartCoroutine( Internal_RestoreResolution() );
	}
	
	/// <summary>
	/// Initialize old variables to record the initial resolution.
	/// Later on, if we need to "restore" the settings, we can pull them
	/// directly from this record.
	/// </summary>
	public void Awake()
	{
		m_Initial_FullScreen = Screen.fullScreen;
		// These values must be captured before OnEnable scales the screen. Otherwise the later
		// restore would bring back an already reduced size.
		m_Initial_Width = Screen.width;
		m_Initial_Height = Screen.height;
		m_Initial_Refresh = Screen.currentResolution.refreshRate;
		// Screen.dpi can be 0 when the platform cannot report it. After rounding, that turns off
		// scaling through ShouldScaleResolution.
		m_Initial_DPI = Mathf.RoundToInt( Screen.dpi );
	}

	public void Update()
	{
		// If no changes to the target screen density, bail early
		if ( _TargetDensity == m_PrevTargetDensity )
			return;

		// This is recorded before acting so that the same change triggers only one rescale or
		// restore.
		m_PrevTargetDensity = _TargetDensity;

		if ( ShouldScaleResolution() )
		{
			ScaleResolution();
		}
		else
		{
			RestoreResolution();
		}
	}

	public void OnEnable()
	{
		// OnEnable syncs the previous density so Update does not schedule a second, redundant
		// resolution change.
		m_PrevTargetDensity = _TargetDensity;
		ScaleResolution();
	}

	public void OnDisable()
	{
	}
}
