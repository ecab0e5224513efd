using UnityEngine;

/// <summary>
/// This is a parent of a resource plot that watches a resource states and 
/// when triggered by a state, checks to see if scaffolding needs to be removed 
/// or checks to see if current scaffolding needs to be changed and warns 
/// the Blueprint Base
/// </summary>
public class BuildingScaffoldingController : MonoBehaviour
{
    public BlueprintBase_Scaffolding.ScaffoldType myScaffoldType;//needs to be set in the inspector
    Transform scaffoldTransform;//spawned scaffolding transform
    Vector3 position;
    Vector3 rotation;

    BlueprintBase_Scaffolding scaffolding;
    bool stillBuilding;

    BlueprintBase_Scaffolding.Scaffold myCurrentScaffold;
    GameObject myGameObject;

    bool IsScaffoldingSet;

    // keep a scaffold while the building is in a construction related state, otherwise remove it
    public void SetState(BuildingState state)
    {
        stillBuilding = false;
        switch (state)
        {
            case BuildingState.Built:
            case BuildingState.Upgraded:
            case BuildingState.Deleted:
                stillBuilding = true;
                break;
            case BuildingState.Building:
            case BuildingState.Upgrading:
            case BuildingState.Deleting:
                stillBuilding = true;
                break;
            default:
                break;
        }
        // if we need scaffolding and don't have any, build some 
        if (stillBuilding && myCurrentScaffold == null)
        {
            PlaceScaffold();
        }

        // if we don't need scaffolding, and we have some, delete it 
        if (stillBuilding == false && myCurrentScaffold != null)
        {
            RemoveScaffold();
        }
    }

    // cache information to help speed up the asset spawning i.e. its transform 
    public void CacheProperties()
    {
        if (scaffolding == null)
        {
            scaffolding = FindObjectOfType<BlueprintBase_Scaffolding>();
        }
        if (myGameObject == null)
        {
            myGameObject = gameObject; // the parent / collider object 
        }
        if (scaffoldTransform == null)
        {
            scaffoldTransform = GetComponent<Transform>(); // the visual 
            position = scaffoldTransform.position;
            Quaternion test = scaffoldTransform.rotation;
            rotation = test.eulerAngles;
            
        }
    }

    // ask the blueprint base to spawn a scaffold object 
    // and then remember it so it can later be destroyed 
    public void PlaceScaffold()
    {
        CacheProperties();
        // IsScaffoldingSet blocks a second placement even if the scaffolding returned null.
        if (!IsScaffoldingSet)
        {
            IsScaffoldingSet = true;
            myCurrentScaffold = scaffolding.PlaceScaffold(myScaffoldType, position, rotation, myGameObject.activeInHierarchy);
        }
    }

    // ask the blueprint base to remove a scaffold object 
    public void RemoveScaffold()
    {
        CacheProperties();
        if (IsScaffoldingSet)
        {
            IsScaffoldingSet = false;
            // Passes whether this object is active so the scaffolding side can handle hidden
            // plots.
            scaffolding.RemoveScaffold(myCurrentScaffold, myScaffoldType, myGameObject.activeInHierarchy);
            myCurrentScaffold = null;
        }
    }
}
