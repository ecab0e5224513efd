using UnityEngine;
/// <summary>
/// This character appears to be moving around 
/// </summary>
[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(HidePoolObject))]
public class RandomAnimatedCharacter : MonoBehaviour
{
    [HideInInspector]
    public Animation myAnimation;

    public SkinnedMeshRenderer myRenderer;
    public Mesh[] meshes;
    Transform myTransform;

    RandomAnimatedCharacterFX myFX;

    HidePoolObject myHPO;
    [HideInInspector]
    public HidePoolObject MyHidePoolObject()
    {
        if (myHPO == null)
        {
            myHPO = GetComponent<HidePoolObject>();
        }
        return myHPO;
    }

    //get and cache the FX from the Animated Character
    // but only if one exists 
    public RandomAnimatedCharacterFX TryGetFX()
    {
        if (myFX != null) { return myFX; }

        myFX = GetComponent<RandomAnimatedCharacterFX>();

        return myFX;
    }

    public void RandomizeAppearance()
    {
        // get a random mesh and apply it 
        Mesh currentMesh = meshes[UnityEngine.Random.Range(0, meshes.Length)];
        myRenderer.sharedMesh = currentMesh;
    }

    public void SetPosition(Transform t)
    {
        if (myTransform == null)
        {
            myTransform = GetComponent<Transform>();
        }

        myTransform.position = t.position;
        myTransform.rotation = t.rotation;
    }

    //make the character play a given animation 
    //likely will have a list of animations from the manager
    //based on the state of a given building
    public void PlayClip(AnimationClip clip)
    {
        if (myAnimation == null)
        {
            myAnimation = GetComponent<Animation>();
        }

        // Stopping first means a null clip leaves the character idle instead of still playing the
        // old clip.
        myAnimation.Stop();

        if (clip != null)
        {
            // Clips are added by name each time; a clip with the same name replaces the earlier
            // one.
            myAnimation.AddClip(clip, clip.name);
            myAnimation.clip = clip;
            myAnimation.wrapMode = WrapMode.Loop;
            myAnimation.Play();
        }
    }

    public void Stop()
    {
        if (myAnimation == null)
        {
            myAnimation = GetComponent<Animation>();
        }

        if (myAnimation.isPlaying)
        {
            myAnimation.Stop();
        }
    }
}
