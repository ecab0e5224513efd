using UnityEngine;

/// <summary>
/// Sits in the game's first scene. Its Awake marks a full start of the game; a map scene opened on
/// its own finds isFullGame false and sets up for itself what that start would have.
/// </summary>
public class GameInit : MonoBehaviour
{
    public static bool isFullGame;

    void Awake()
    {
        isFullGame = true;
    }
}
