using System;
using System.Collections.Generic;
using ServerData.Buildings;
using UnityEngine;

/// <summary>
/// Shows characters busy at a building: one at each of its spots, each playing a random clip of
/// those set for the building's state, while the manager's character limit allows.
/// </summary>
public class RandomAnimatedCharacterPlayer : MonoBehaviour
{
    /// <summary>
    /// The clips a character may play while the building is in this state.
    /// </summary>
    [Serializable]
    public class StateClips
    {
        public BuildingState state;
        public AnimationClip[] clips;
    }

    public Transform[] characterSpots;
    public StateClips[] stateClips;

    private RandomAnimatedCharacterManager manager;
    private List<RandomAnimatedCharacter> characters = new List<RandomAnimatedCharacter>();

    /// <summary>
    /// Returns the characters shown for the previous state to the pool, then shows new ones when
    /// the state has clips. Nothing shows without a RandomAnimatedCharacterManager in the scene.
    /// </summary>
    public void UpdateCharacterDisplay(BuildingState state)
    {
        if (manager == null)
        {
            manager = FindObjectOfType<RandomAnimatedCharacterManager>();
        }

        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].Stop();
            HidePool.instance.Recycle(characters[i].gameObject);
            manager.currentlySpawnedCharacterCount--;
        }
        characters.Clear();

        AnimationClip[] clips = ClipsFor(state);
        if (manager == null || clips == null || clips.Length == 0)
        {
            return;
        }

        for (int i = 0; i < characterSpots.Length; i++)
        {
            if (manager.currentlySpawnedCharacterCount >= manager.maximumCharacterSpawnCount)
            {
                break;
            }

            RandomAnimatedCharacter character = manager.SpawnCharacter();
            character.RandomizeAppearance();
            character.SetPosition(characterSpots[i]);
            character.PlayClip(clips[UnityEngine.Random.Range(0, clips.Length)]);
            characters.Add(character);
            manager.currentlySpawnedCharacterCount++;
        }
    }

    private AnimationClip[] ClipsFor(BuildingState state)
    {
        for (int i = 0; i < stateClips.Length; i++)
        {
            if (stateClips[i].state == state)
            {
                return stateClips[i].clips;
            }
        }
        return null;
    }
}
