using UnityEngine;

/// <summary>
/// Forwards the Escape key, which is how Unity reports the Android back button, to the UI manager.
/// </summary>
public class AndroidBackButton : SingletonMonoBehaviour<AndroidBackButton, CreateOnRequest> 
{
    // Update is called once per frame
    void Update() 
    {
        // GetKeyUp fires once, on release, so holding the key does not repeat the call.
        if (Input.GetKeyUp(KeyCode.Escape)) 
        {
            UIMgr.Instance.OnEscapeKeyPressed();
        }
    }
}
