/*
 * Shows network and general errors in one shared popup. The response-based entry points turn a
 * NetMsg.Response into a localized title and text through ExtractErrorFromResponse.
 * DoStandardError then writes the text and callbacks onto the panel instance and navigates to it
 * through UIMgr. The UnlockUI variants first clear UIMgr's UI lock, so they can serve as failure
 * callbacks for requests that locked the UI. The Exit button runs the confirm callback; the Close
 * button prefers the cancel callback and falls back to confirm.
 */
using System.Collections;
using TalreRia;
using TalreRia.Net;
using SmallerJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPanel : UIPanel
{
    public TextMeshProUGUI ErrorLabel;
    public TextMeshProUGUI Title;
    public Button ExitButton;
    public Button CloseButton;

    private System.Action _onConfirm;
    private System.Action _onCancel;

    private static ErrorPanel _instance = null;
    public override UIConfig.LayerNames Layer => UIConfig.LayerNames.Error;
    protected override bool ForceSortOrder => false;

    /// <summary>
    /// Instantiates the UI/ErrorPanel resource on first use and caches its component.
    /// </summary>
    public static ErrorPanel instance
    {
        get
        {
            if (_instance != null) return _instance;
            var prefab = Resources.Load("UI/ErrorPanel");
            if (prefab == null)
            {
                Debug.LogError("Cannot find ErrorPanel in Resources");
            }
            var newObject = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            _instance = newObject.GetComponent<ErrorPanel>();
            if (_instance == null)
            {
                Debug.LogError("Loading bar loaded, but ErrorPanel class not found");
            }
            return _instance;
        }
    }

    private void Start()
    {
        // The last panel to start replaces and destroys any panel registered before it.
        if (_instance != this)
        {
            if (_instance != null)
            {
                UnityEngine.Object.Destroy(_instance.gameObject);
            }
            _instance = this;
        }

        ExitButton.onClick.AddListener(() => {
            // Closing comes before the callback, so a callback that shows another error is not
            // closed straight away.
            Close();
            if (_onConfirm != null)
            {
                _onConfirm();
            }
        });
        CloseButton.onClick.AddListener( () => {
            Close();
            // When only a confirm callback was supplied, closing behaves like confirming.
            if (_onCancel != null) {
                _onCancel();
            } else if (_onConfirm != null) {
                _onConfirm();
            }
        });
    }

    public void HideButtons()
    {
        ExitButton.gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(false);
    }

    public static void DoStandardErrorUnlockUI(NetMsg.Response response)
    {
        DoStandardErrorUnlockUI(response, null);
    }

    public static void DoStandardErrorUnlockUI(NetMsg.Response response, System.Action onConfirm)
    {
        UIMgr.Instance.IsUILocked = false;
        DoStandardError(response, onConfirm);
    }

    public static void DoStandardErrorUnlockUI(string title, string explanation, System.Action onConfirm = null, System.Action onCancel = null) {
        UIMgr.Instance.IsUILocked = false;
        DoStandardError(title, explanation, onConfirm, onCancel);
    }

    /// <summary>
    /// The title and text come from the HTTP status, and the response body may then add or replace
    /// detail. A null response counts as 503 Service Unavailable, and no body is read.
    /// </summary>
    public static void ExtractErrorFromResponse(NetMsg.Response response, out string title, out string text) {
        HttpStatusCode status = HttpStatusCode.ServiceUnavailable;
        if (response != null)
        {
            status = response.rawRequest.GetStatusCode();
        }
        var httpStatus = status.GetStatus();


        text = string.Empty;
        // Listed codes get their own keys; for example, 401 gives Error401 and Error401Text. Any
        // other code falls back on its category from GetStatus: ClientError keys, ServerError
        // keys, or otherwise the generic Error keys.
        switch (status)
        {
            case HttpStatusCode.Unauthorized:
                title = LanguageManager.Get("Error401");
                text = LanguageManager.Get("Error401Text");
                break;
            case HttpStatusCode.Forbidden:
                title = LanguageManager.Get("Error403");
                text = LanguageManager.Get("Error403Text");
                break;
            case HttpStatusCode.NotFound:
                title = LanguageManager.Get("Error404");
                text = LanguageManager.Get("Error404Text");
                break;
            case HttpStatusCode.BadRequest:
                title = LanguageManager.Get("Error400");
                text = LanguageManager.Get("Error400Text");
                break;
            case HttpStatusCode.UpgradeRequired:
                title = LanguageManager.Get("Error426");
                text = LanguageManager.Get("Error426Text");
                break;
            case HttpStatusCode.RequestTimeout:
                title = LanguageManager.Get("Error408");
                text = LanguageManager.Get("Error408Text");
                break;
            case HttpStatusCode.ServiceUnavailable:
                title = LanguageManager.Get("Error503");
                text = LanguageManager.Get("Error503Text");
                break;
            default:
                switch (httpStatus)
                {
                    case HttpStatus.ClientError:
                        title = LanguageManager.Get("ErrorClient");
                        text = LanguageManager.Get("ErrorClientText");
                        break;
                    case HttpStatus.ServerError:
                        title = LanguageManager.Get("ErrorServer");
                        text = LanguageManager.Get("ErrorServerText");
                        break;
                    default:
                        title = LanguageManager.Get("Error");
                        text = LanguageManager.Get("ErrorText");
                        break;
                }

                break;
        }

        if (response != null && !string.IsNullOrEmpty(response.rawRequest.text)) {
            var jsonObj = Json.Deserialize(response.rawRequest.text) as IDictionary;
            // check for a system dict with the error text
            if (jsonObj != null) {
                // A nested "system" dictionary, when present, is where the message is looked for;
                // otherwise the top-level object is used.
                var systemDict = jsonObj["system"] as IDictionary;
                var responseDict = systemDict ?? jsonObj;
                var messageObj = responseDict["message"];
                //try the message string in the json - highest priority
                if (messageObj != null) {
                    // A message is appended to the status text on a new line with a "- " prefix;
                    // for example, a 404 with message "x" yields the Error404Text value followed
                    // by "\n- x".
                    text += string.Format("\n- {0}", messageObj.ToString());
                }
                //try the error array in the json
                else if (jsonObj["error"] != null) {
                    try {
                        // When the body has an "error" entry, the parsed API message replaces the
                        // status text instead of being appended; an empty result or an exception
                        // keeps the status text.
                        var apiMessage = ErrorHandlingUtil.ParseResponseErrors(response);
                        if (!string.IsNullOrEmpty(apiMessage)) {
                            text = apiMessage;
                        }
                    }
                    catch {
                        //ignore, dont have a usable json error message and our default was already set that isnt
                        //that informative
                    }
                }
            }
            //Plaintext errors are not valid json and will cause json parsing to fail.  I'm doing a 
            //check here because the above block masks the error below with a json parse error
            else {
                // A body that does not deserialize to a dictionary is appended as raw text, cut to
                // its first 1000 characters.
                var payload = response.rawRequest.text;
                if (payload.Length > 1000) {
                    payload = payload.Substring(0, 1000);
                }
                text += string.Format("\n- {0}", payload);
            }
        }
    }

    public static void DoStandardError(NetMsg.Response response) {
        DoStandardError(response, null, null);
    }

    public static void DoStandardError(NetMsg.Response response, System.Action onConfirm, System.Action onCancel = null) {
        string title;
        string text;
        ExtractErrorFromResponse(response, out title, out text);

        DoStandardError(title, text, onConfirm, onCancel);
    }

    public static void DoStandardError(string title, string explanation, System.Action onConfirm = null, System.Action onCancel = null) {
        // Getting the instance creates the panel if needed, before its fields are written.
        var instance = ErrorPanel.instance;

        instance.ErrorLabel.text = explanation;
        instance.Title.text = title;
        instance._onConfirm = onConfirm;
        instance._onCancel = onCancel;

        // The panel is opened through UIMgr navigation, not Open(), and only after its text and
        // callbacks are in place.
        UIMgr.Instance.GotoPanel(typeof(ErrorPanel));
    }
}
