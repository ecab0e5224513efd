/*
 * Loads the scene named Login as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLoginScene : MonoBehaviour
{
  void Start()
  {
    SceneManager.LoadScene("Login");
  }
}
