using UnityEngine;


/// <summary>
/// Works out how many pooled characters may show, from survivors currently in the city.
/// </summary>
public class RandomAnimatedCharacterManager : MonoBehaviour
{
    //target is to spawn characters but then hide them / recycle them 
    //when not animating 

    [Header("Character Prefabs")]
    public GameObject prefab;

    //spawn characters based on player state 

    [HideInInspector]
    public int currentlySpawnedCharacterCount;
    public int minimumCharacterSpawnCount = 4;
    [HideInInspector]
    public int maximumCharacterSpawnCount = 8;

    // percentage of the survivors in the city that can be shown at once 
    //e.g. if visiblePercentage is 0.66 and we had 8 survivors in the city
    //we'd have no more than 5 survivors shown 
    float visiblePercentage = 0.66f;

    public void Enter()
    {
        CalculateMaxCharacterCount();
    }

    public void CalculateMaxCharacterCount()
    {
        //calculate how many characters can be spawned based on the survivors in the city

        int count = 0;
        for (int i = 0; i < Character.Instance.survivors.Count; i++)
        {
            SurvivorBase survivor = Character.Instance.survivors[i];
            if (survivor.status == SurvivorBase.Status.unassigned)
            {
                count++;
            }
        }

        // Rounded to nearest: 8 survivors give 8 times 0.66 plus 0.5, 5.78, so 5 shown; 0
        // survivors give 0.
        maximumCharacterSpawnCount = (int)(count * visiblePercentage + 0.5f);
    }

    public RandomAnimatedCharacter SpawnCharacter()
    {
        // Pooled instances may come back with old mesh, position and animation; callers must reset
        // them.
        GameObject instance = HidePool.instance.Spawn(prefab);
        RandomAnimatedCharacter test = instance.GetComponent<RandomAnimatedCharacter>();
        return test;
    }
}
