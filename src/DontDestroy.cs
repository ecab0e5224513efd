using UnityEngine;

public class DontDestroy : MonoBehaviour {
    
 // Use this for initialization
 void Start () {
  // From Start on, the GameObject survives scene loads.
  DontDestroyOnLoad (this.gameObject);
 } 
}
