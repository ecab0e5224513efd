/*
 * Loading overlay that shows the most recently started loading task and a header line. Static
 * methods add, update and remove tasks in a shared list; each change calls UpdateDisplay, which
 * fades the panel in when tasks exist. It fades the panel out and disables its canvas once no
 * tasks remain and the header is empty. The instance is created on demand from a Resources prefab
 * and kept across scene loads. Asset bundle download errors are written into errorText.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadingBarPanel : MonoBehaviour
{
  public CanvasGroup panelGroup;
  public TextMeshProUGUI displayText;
  public TextMeshProUGUI errorText;
  public Image progressSlider;
  public CanvasGroup progressGroup;
  public TextMeshProUGUI headerText;

  private Canvas myCanvas;
  private bool displayed;

  private static LoadingBarPanel _instance = null;

  /// <summary>
  /// Static, so tasks survive scene loads and can be added before any panel exists. Tasks are not
  /// keyed uniquely: duplicate ids are all added, but lookups and EndTask only act on the first
  /// match.
  /// </summary>
  private static List<LoadingTask> tasks = new List<LoadingTask>();

  /// <summary>
  /// Instantiates UI/LoadingBarPanel from Resources on first use and marks it DontDestroyOnLoad so
  /// it persists between scenes.
  /// </summary>
  public static LoadingBarPanel instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }
      
      Object prefab = Resources.Load("UI/LoadingBarPanel");
      if (prefab == null)
      {
        Debug.LogError("Cannot find LoadingBarPanel in Resources");
      }
      GameObject gameObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
      DontDestroyOnLoad(gameObject);
      _instance = gameObject.GetComponent<LoadingBarPanel>();
      if (_instance == null)
      {
        Debug.LogError("Loading bar loaded, but LoadingBarPanel class not found");
      }

      return _instance;
    }
  }

  /// <summary>
  /// A non-empty header keeps the panel visible even after every task has ended. Setting null or
  /// empty lets it hide.
  /// </summary>
  public static void SetHeader(string str)
  {
    instance.headerText.text = str;
    instance.UpdateDisplay();
  }

  void Start()
  {
    if (_instance != this)
    {
      //_instance might have been created before we completed this component
      if (_instance != null)
        Destroy(_instance.gameObject);

      _instance = this;
    }

    // Writes the failing item and its error into errorText whenever AssetBundleManager reports a
    // download error.
    SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.OnDownloadError += (arg0, error) => {
	errorText.text = arg0 + " " + error;
};

    if (myCanvas == null)
    {
      myCanvas = GetComponent<Canvas>();

    }

    errorText.text = string.Empty;
  }

  /// <summary>
  /// With enforceLocalization, the key is looked up in LanguageManager, and the raw key is shown if
  /// no translation exists. Each new task starts at progress 0 and becomes the one on screen.
  /// </summary>
  public static void StartTask(string id, string key, bool showProgress, bool enforceLocalization = true)
  {
    LoadingTask task = new LoadingTask();
    task.id = id;
    if(enforceLocalization)
    {
      if(!LanguageManager.instance.TryGetValue(key, out task.displayText))
      {
        task.displayText = key;
      }
    }
    else
    {
      task.displayText = key;
    }
    task.showProgress = showProgress;
    task.progress = 0f;
    tasks.Add(task);

    //we might not be ready to handle this call
    if (instance != null)
    {
      instance.UpdateDisplay();
    }
  }

  public static bool HasTask(string id)
  {
    return FindTask(id) != null;
  }

  private static LoadingTask FindTask(string id)
  {
    return tasks.Find(obj => obj.id == id);
  }

  public static void EndTask(string id)
  {
    LoadingTask task = FindTask(id);
    if (task != null)
    {
      tasks.Remove(task);

      //we might not be ready to handle this call
      if (instance != null)
      {
        instance.UpdateDisplay();
      }
    }
  }

  public static void SetTaskProgress(string id, float r)
  {
    LoadingTask task = FindTask(id);
    if (task != null)
    {
      task.progress = r;

      //we might not be ready to handle this call
      if (instance != null)
      {
        instance.UpdateDisplay();
      }
    }
  }

  /// <summary>
  /// Same localization fallback as StartTask: an untranslated key is shown as written.
  /// </summary>
  public static void SetTaskDisplay(string id, string key, bool isLocalized = true)
  {
    LoadingTask task = FindTask(id);
    if (task != null)
    {
      if(isLocalized)
      {
        if(!LanguageManager.instance.TryGetValue(key, out task.displayText))
        {
          task.displayText = key;
        }
      }
      else
      {
        task.displayText = key;
      }

      //we might not be ready to handle this call
      if (instance != null)
      {
        instance.UpdateDisplay();
      }
    }
  }

  /// <summary>
  /// While any task exists, the panel fades in once, over 0.3 seconds after a 0.1 second delay, and
  /// shows the newest task's text and progress. Progress is hidden by alpha when showProgress is
  /// false. With no tasks, it fades out only if the header is null or empty.
  /// </summary>
  void UpdateDisplay()
  {
    if (tasks.Count > 0)
    {
      if(!displayed)
      {
        if(myCanvas == null)
        {
          myCanvas = GetComponent<Canvas>();
        }
        myCanvas.enabled = true;
        panelGroup.DOKill();

        panelGroup.DOFade(1.0f, 0.3f).SetDelay(0.1f).OnComplete(() => panelGroup.SetVisible(true));
        displayed = true;
      }

      // The last task in the list is the most recently started one, so nested tasks show over
      // their parents.
      LoadingTask task = tasks[tasks.Count - 1];
      displayText.text = task.displayText;
      progressGroup.alpha = task.showProgress ? 1.0f : 0.0f;
      progressSlider.fillAmount = task.progress;
    }
    else if(displayed)
    {
      if(string.IsNullOrEmpty(headerText.text))
      {
        displayed = false;
        panelGroup.DOKill();
        panelGroup.DOFade(0.0f, 0.3f).OnComplete(() =>
	      {
	        DisableCanvasWithDelay();
	      });
      }   
    }
  }

  /// <summary>
  /// Runs after the 0.3 second fade-out completes. It hides the group and turns off the canvas.
  /// </summary>
  void DisableCanvasWithDelay()
  {
    panelGroup.SetVisible(false);
    myCanvas.enabled = false;
  }

  private class LoadingTask
  {
    public string id;
    public string displayText;
    public bool showProgress;
    public float progress;
  }
}
