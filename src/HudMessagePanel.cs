/*
 * Shows a short HUD message with an optional title that fades in, stays for a set time, fades out
 * and closes itself. A Builder, got from Build(), collects the text and timings, writes them into
 * the single shared panel, and opens it. When the panel is already open, Show restarts the fade.
 * _instance is created on demand from the Resources prefab. A panel whose Start runs later
 * replaces that instance and destroys the earlier one.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class HudMessagePanel : UIPanel
{
  public TextMeshProUGUI titleTxt;
  public TextMeshProUGUI messageTxt;
  /// <summary>
  /// showTime and fadeTime are overwritten by the Builder on every Show, so values set on the
  /// prefab only last until the first Show.
  /// </summary>
  public float showTime;
  public float fadeTime;

  private static HudMessagePanel _instance = null;

  /// <summary>
  /// Returns the cached panel, or instantiates the UI/HudMessagePanel prefab from Resources and
  /// caches its component.
  /// </summary>
  public static HudMessagePanel instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }
      
      Object prefab = Resources.Load("UI/HudMessagePanel");
      if (prefab == null)
      {
        Debug.LogError("Cannot find ConfirmPopupPanel in Resources");
      }
      GameObject gameObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
      _instance = gameObject.GetComponent<HudMessagePanel>();
      if (_instance == null)
      {
        Debug.LogError("Loading bar loaded, but HudMessagePanel class not found");
      }

      return _instance;
    }
  }

  public override UIConfig.LayerNames Layer
  {
    get { return UIConfig.LayerNames.Confirmations; }
  }

  /// <summary>
  /// If another panel was already cached, that panel's GameObject is destroyed and this one becomes
  /// the instance.
  /// </summary>
  private void Start()
  {
    if (_instance != this)
    {
      //_instance might have been created before we completed this component
      if (_instance != null)
        Destroy(_instance.gameObject);

      _instance = this;
    }
  }

  protected override void OnEnter()
  {
    base.OnEnter();
    FadeIn();
  }

  protected override void OnExit()
  {
    base.OnExit();
  }

  /// <summary>
  /// Killing the CanvasGroup's tweens first stops a pending fade-out from an earlier message, which
  /// would otherwise close the panel mid-show. The fade-in then chains into FadeOut.
  /// </summary>
  void FadeIn()
  {
    this.FindOrCreate<CanvasGroup>().DOKill();
    this.FindOrCreate<CanvasGroup>().DOFade(1.0f, fadeTime).SetEase(Ease.InSine).OnComplete(FadeOut);
  }

  /// <summary>
  /// Waits showTime before fading to 0, then closes the panel. With the Builder defaults, a message
  /// lasts 0.2 + 1.0 + 0.2 = 1.4 seconds from start of fade-in to close.
  /// </summary>
  void FadeOut()
  {
    this.FindOrCreate<CanvasGroup>().DOFade(0.0f, fadeTime).SetDelay(showTime).SetEase(Ease.OutSine).OnComplete(Close);
  }

  public static Builder Build()
  {
    HudMessagePanel panel = HudMessagePanel.instance;
    return new Builder(panel);
  }

  public class Builder
  {
	 /// <summary>
	 /// Defaults to empty, so a message built without a title hides the title object.
	 /// </summary>
	 private string _title = string.Empty;
	 private string _message;
	 private float _showTime = 1.0f;
	 private float _fadeTime = 0.2f;

    private readonly HudMessagePanel _panel;
    public Builder(HudMessagePanel panel)
    {
      _panel = panel;
    }

    public Builder Message(string message)
    {
      _message = message;
      return this;
    }

    public Builder TMessage(string messageKey)
    {
      _message = LanguageManager.Get(messageKey);
      return this;
    }

    public Builder TMessage(string messageKey, object arg1)
    {
      _message = LanguageManager.Get(messageKey, arg1);
      return this;
    }

    public Builder TMessage(string messageKey, object arg1, object arg2)
    {
      _message = LanguageManager.Get(messageKey, arg1, arg2);
      return this;
    }

    public Builder TMessage(string messageKey, object arg1, object arg2, object arg3)
    {
      _message = LanguageManager.Get(messageKey, arg1, arg2, arg3);
      return this;
    }

    /// <summary>
    /// Message text is looked up through LanguageManager with the key and arguments.
    /// </summary>
    public Builder TMessage(string messageKey, params object[] args)
    {
      _message = LanguageManager.Get(messageKey, args);
      return this;
    }

    public Builder Title(string title)
    {
      _title = title;
      return this;
    }

    public Builder TTitle(string titleKey)
    {
      _title = LanguageManager.Get(titleKey);
      return this;
    }

    public Builder TTitle(string titleKey, params object[] args)
    {
      _title = LanguageManager.Get(titleKey, args);
      return this;
    }

    public Builder ShowTime(float showTime)
    {
      _showTime = showTime;
      return this;
    }

    public Builder FadeTime(float fadeTime)
    {
      _fadeTime = fadeTime;
      return this;
    }

    public void Show()
    {
      _panel.messageTxt.text = _message;
      // Only an exactly empty title hides the title object. A null title leaves it active with
      // null text.
      if(_title == string.Empty)
      {
        _panel.titleTxt.gameObject.SetActive(false);
      }
      else
      {
        _panel.titleTxt.gameObject.SetActive(true);
		_panel.titleTxt.text = _title;
      }

      _panel.showTime = _showTime;
      _panel.fadeTime = _fadeTime;

      // An open panel is not entered again, so its fade is restarted here.
      if (_panel.Entered)
        _panel.FadeIn();
      _panel.Open();
    }
  }
}
