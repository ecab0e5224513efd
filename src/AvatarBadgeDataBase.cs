/*
 * Holds badge mesh tables for players, enemies and allies, and picks one mesh for a character
 * level and avatar id. GetBadgeMesh asks GetLevelThresholdIndex for the tier index, then indexes
 * that tier's Meshes array by avatar id.
 */
using System;
using UnityEngine;

public class AvatarBadgeDataBase : ScriptableObject
{
    [Serializable]
    public class Badge
    {
        [SerializeField]
        public int LevelThreshold;

        [SerializeField]
        public Mesh[] Meshes;
    }

    [SerializeField]
    public Badge[] PlayerBadges;

    [SerializeField]
    public Badge[] EnemyBadges;

    [SerializeField]
    public Badge[] AllyBadges;

    [SerializeField]
    public int levelsPerBadge = 3;

    public Mesh GetBadgeMesh(int level, int avatarId, Badge[] badgeType)
    {
        int levelIndex = GetLevelThresholdIndex(level, badgeType);
		
		if ( avatarId >= badgeType[levelIndex].Meshes.Length )
			Debug.LogError( "Avatar id: " + avatarId + " is out of range for level index: " + levelIndex );
		
        return badgeType[levelIndex].Meshes[avatarId];
    }

    public int GetLevelThresholdIndex(int level, Badge[] badgeType)
    {
        // user levels increase faster than badge levels
        float divRemainder = (float)level / levelsPerBadge;
        // Rounds up: with levelsPerBadge 3, level 7 gives 2.33 and then 3, and level 6 gives 2.
        level = (int)Mathf.Ceil(divRemainder);

        int toReturn = 0;
        // Expects thresholds in ascending order. The scan keeps the last tier reached and stops at
        // the first tier above; an empty array or no tier reached returns 0.
        for ( int i = 0; i < badgeType.Length; i++ )
        {
            if ( badgeType[i].LevelThreshold <= level )
            {
                toReturn = i;
            }
            else
            {
                break;
            }
        }

        return toReturn;
    }
}
