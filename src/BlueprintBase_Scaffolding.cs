using UnityEngine;
using System.Collections;

/// <summary>
/// This class houses the different scaffold sets that can be activated as
/// MS Tasks are completed in the BlueprintBase logic state.
/// </summary>
public class BlueprintBase_Scaffolding : BlueprintBase_MSPlayer
    {
    [System.Serializable]
    public class Scaffold
        {
        public Transform scaffoldTransform;
        public MeshRenderer scaffoldRenderer;
        }

    [System.Serializable]
    public class ScaffoldSet
        {
        public Scaffold[] scaffolds;
        }

    public enum ScaffoldType
        {
        large,
        small,
        none
        }

    [Header ("Scaffold Sets")]
    public ScaffoldSet largeScaffolds;
    public ScaffoldSet smallScaffolds;

    [Header ("Material States")]
    public BlueprintBase_MaterialState enter;
    public BlueprintBase_MaterialState active;
    public BlueprintBase_MaterialState complete;

    [Space (10)]
    public float enterToActiveDelay;
    public float activeToCompleteDelay;

    private BlueprintBase blueprintBase;

    /// <summary>
    /// Replaces the base Awake. The renderers are the large scaffolds followed by the small ones,
    /// and all of them use the first renderer's shared material directly rather than a copy. The
    /// enter state is applied instantly and everything is hidden before any scaffold is placed.
    /// </summary>
    public override void Awake ( )
        {
        blueprintBase = BlueprintBase.instance;
        int totalLength = largeScaffolds.scaffolds.Length + smallScaffolds.scaffolds.Length;
        meshRenderers = new MeshRenderer[totalLength];
        for (int i = 0; i < largeScaffolds.scaffolds.Length; i++)
            {
            meshRenderers[i] = largeScaffolds.scaffolds[i].scaffoldRenderer;
            }
            for (int i = 0; i < smallScaffolds.scaffolds.Length; i++)
            {
            meshRenderers[i + largeScaffolds.scaffolds.Length] = smallScaffolds.scaffolds[i].scaffoldRenderer;
            }
        myMaterial = meshRenderers[0].sharedMaterial;
        // This copy is captured before the enter state changes the shared material, so
        // deactivation can return to these values.
        originalMaterial = new Material (myMaterial);
        ActivateMaterialStateEffect (enter, 0f);
        HideAllRenderers( );
        }

    /// <summary>
    /// This places a scaffold set member in the correct place and triggers the correct material transition
    /// so that it fades into view.
    /// </summary>
    /// <param name="type">enum that boosters other than large and small scaffolds</param>
    /// <param name="pos">Position to be at</param>
    /// <param name="rot">the rotation before quantizing</param>
    /// <param name="doFade">Whether the fade effect should be applied or if just be placed there.
    /// original GPM had no fade effect for booster scaffolds
    /// as of 12/8/14 with the new system, this protection is not needed. use fade for all scaffolds</param>
    public Scaffold PlaceScaffold(ScaffoldType type, Vector3 pos, Vector3 rot, bool doFade = true)
        {
        ScaffoldSet set = GetSetFromType(type);
        // GetSetFromType returns null for ScaffoldType.none, which places no scaffold.
        if (set == null)
            {
            return null;
            }
        Scaffold notPlacedScaffold = GetAvailableScaffold(set);
        notPlacedScaffold.scaffoldTransform.position = pos;
        notPlacedScaffold.scaffoldTransform.rotation = RelativeQuantizedRightAngle(rot);

        TriggerCameraShake (type);

        notPlacedScaffold.scaffoldRenderer.enabled = true;
        if (doFade)
            {
            // All scaffolds share one material, so fading a new scaffold replays enter then active
            // on every visible scaffold.
            StartCoroutine (FadeWithDelay (enter, active, enterToActiveDelay));
            }
        else
            {
            ActivateMaterialStateEffect (active, 0f);
            }

        return notPlacedScaffold;
        }

    public void TriggerCameraShake (ScaffoldType type)
        {

        if(this.blueprintBase == null)
            {
            this.blueprintBase = BlueprintBase.instance;
            }

        if (type == ScaffoldType.large)
            {
            // Large scaffolds shake harder and longer than small ones; none shakes nothing.
            blueprintBase.ShakeCamera(0.5f, 1f, 15);
            }
        else if (type == ScaffoldType.small)
            {
            blueprintBase.ShakeCamera(0.3f, 0.5f, 10);
            }

        }

    /// <summary>
    /// This plays the effect when a scaffold is removed.
    /// </summary>
    /// <param name="scaffold">scaffold to remove</param>
    /// <param name="scaffoldType">Scaffoldtype so that if it's the wrong one we don't lose it</param>
    public void RemoveScaffold(Scaffold scaffold, ScaffoldType scaffoldType, bool doFade = true)
        {
        if (scaffold == null)
            {
            return;
            }
        if (doFade)
            {
            ActivateMaterialStateEffect(complete);
            // The renderer stays visible for activeToCompleteDelay so the complete effect can
            // play. A local position of zero then marks the scaffold as free again.
            StartCoroutine(HideAfterDelay(scaffold, this.activeToCompleteDelay));
            }
        else
            {
            ActivateMaterialStateEffect(complete, 0);
            scaffold.scaffoldRenderer.enabled = false;
            scaffold.scaffoldTransform.localPosition = Vector3.zero;
            }
        }

    private IEnumerator FadeWithDelay (BlueprintBase_MaterialState stateOne, BlueprintBase_MaterialState stateTwo, float delay, bool enabledAtEnd = true)
        {
        ActivateMaterialStateEffect (stateOne);
        yield return Yielders.Seconds (delay);
        ActivateMaterialStateEffect (stateTwo);
        yield break;
        }

    private IEnumerator HideAfterDelay (Scaffold scaffold, float delay)
        {
        yield return Yielders.Seconds(delay);
        scaffold.scaffoldRenderer.enabled = false;
        scaffold.scaffoldTransform.localPosition = Vector3.zero;
        yield break;
        }

    /// <summary>
    /// Picks the first scaffold at local position zero, meaning not placed. If all are in use it
    /// reuses index 0, moving an already placed scaffold. A set with one entry always returns it;
    /// an empty set throws.
    /// </summary>
    public Scaffold GetAvailableScaffold(ScaffoldSet set)
        {
        Scaffold scaffold = null;
        if (set.scaffolds.Length > 1)
            {
            int index = -1;
            for (int i = 0; i < set.scaffolds.Length; i++)
                {
                if (set.scaffolds[i].scaffoldTransform.localPosition == Vector3.zero)
                    {
                    index = i;
                    break;
                    }
                }
                index = index == -1 ? 0 : index;
                scaffold = set.scaffolds[index];
            }
        else
            {
            scaffold = set.scaffolds[0];
            }
        return scaffold;
        }

    /// <summary>
    /// Keeps only the y rotation and adds 0, 90 or 180 degrees at random, since Range(0, 3)
    /// excludes 3. For example, y = 10 can become 10, 100 or 190.
    /// </summary>
    public Quaternion RelativeQuantizedRightAngle (Vector3 rot)
        {
        Vector3 newRot = Vector3.zero;
        int number = UnityEngine.Random.Range (0, 3);
        rot.y += number * 90;
        newRot.y = rot.y;
        return Quaternion.Euler (newRot);
        }

    public ScaffoldSet GetSetFromType(ScaffoldType type)
        {
        switch (type)
            {
            case ScaffoldType.large:
                return largeScaffolds;
            case ScaffoldType.small:
                return smallScaffolds;
            case ScaffoldType.none:
            default:
                return null;
            }
        }

    /// <summary>
    /// This is a startup call to make sure nothing is initially showing after
    /// the system is set up.
    /// </summary>
    public void HideAllRenderers()
        {
        for (int i = 0; i < meshRenderers.Length; i++)
            {
            meshRenderers[i].enabled = false;
            }
        }
    }
