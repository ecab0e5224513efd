/*
 * Outside production, this object is kept across scene loads. On the first logged exception it
 * spawns an error dot prefab under itself and stops listening. In production it destroys itself in
 * Start.
 */
using UnityEngine;

public class ErrorDotTrigger : MonoBehaviour {
    GameObject _errorDot;

    void Start() {
        if ( Config.GetString( "env" ) == "production" ) {
            Destroy( this.gameObject );
        }
        else {
            DontDestroyOnLoad( this.gameObject );
        }
    }

    void OnEnable() {
        if ( _errorDot == null ) {
            // Subscribes only while no dot exists, so re-enabling the object after a dot has been
            // shown does not spawn a second one.
            Application.logMessageReceived += OnHandleLogCallback;
        }
    }

    void OnDisable() {
        Application.logMessageReceived -= OnHandleLogCallback;
    }

    void OnHandleLogCallback( string logString, string stackTrace, LogType type ) {
        if ( type == LogType.Exception ) {
            _errorDot = GameObject.Instantiate( Resources.Load<GameObject>( "UI/ErrorDot" ) );
            _errorDot.transform.SetParent( transform, false );
            // Unsubscribing here limits the dot to the first exception.
            Application.logMessageReceived -= OnHandleLogCallback;
        }
    }
}
