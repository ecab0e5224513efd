/*
 * Shows a building's button as level-gated visuals. Each UnlockEntry covers a level range: when
 * the building's level falls inside it, the entry loads its asset bundle prefab and shows it in
 * the building's current state, and entries outside the range hide and unload. Selection events
 * toggle a flag that is passed through on every refresh. Loading is asynchronous: an entry
 * registers with FastPollableManager, and once the load finishes its OnUpdate instantiates the
 * prefab and replays the last requested state.
 */
using System.Collections.Generic;
using ServerData.Buildings;
using UnityEngine;

public class BuildingButton : MonoBehaviour
{
    /// <summary>
    /// Checked in order on each refresh; overlapping ranges show more than one entry at once.
    /// </summary>
    [global::Validation.Required(1, "Building Button has a missing UnlockedObject ButtonLevel pointer.", false, false)]
    public BuildingButton.UnlockEntry[] unlockedObjects;

    /// <summary>
    /// Kept so a refresh from SetBuilding keeps the selected look, and so a deselect does nothing
    /// for a button that was never selected.
    /// </summary>
    protected bool _isSelected;

    public IBuilding Building { get; protected set; }

    public void OnBuildingSelected(IBuilding building)
    {
        // Every button receives every selection event; only the one holding the same building
        // object turns selected.
        if (Building == building)
        {
            _isSelected = true;
            SetVisualFromLevel(Building.Level(), true);
        }
    }

    public void OnBuildingDeselected()
    {
        // An unselected button returns early, so a deselect broadcast does not refresh every
        // button.
        if (!_isSelected)
        {
            return;
        }

        _isSelected = false;
        SetVisualFromLevel(Building.Level(), false);
    }
    
    /// <summary>
    /// Virtual so a subclass can add work after the visuals refresh; the current selected flag
    /// carries over to the new building.
    /// </summary>
    public virtual void SetBuilding(IBuilding building)
    {
        Building = building;
        SetVisualFromLevel(Building.Level(), _isSelected);
    }

    public void ButtonClicked()
    {
        // A click before SetBuilding does nothing.
        if (Building != null)
            BaseUIPanel.Show(Building);
    }
    
    /// <summary>
    /// useEnterState forces the Enter look and ignores isSelected. For example, with entries ranged
    /// 1–3 and 4–10 and level 5, the first is hidden and unloaded while the second shows the
    /// building's state, and Invalid falls back to Active.
    /// </summary>
    public void SetVisualFromLevel(int level, bool isSelected, bool useEnterState = false)
    {
        for (int i = 0; i < unlockedObjects.Length; i++)
        {
            BuildingButton.UnlockEntry unlockEntry = this.unlockedObjects[i];
            // Null slots in the array are skipped.
            if (unlockEntry != null)
            {
                if (unlockEntry.levelRange.IsWithinRange(level))
                {
                    if (useEnterState)
                    {
                        unlockEntry.Show(BuildingState.Enter);
                    }
                    else
                    {
                        BuildingState buildingState = this.Building.GetBuildingState();
                        if (buildingState != BuildingState.Invalid)
                        {
                            unlockEntry.Show(buildingState, isSelected);
                        }
                        else
                        {
                            unlockEntry.Show(BuildingState.Active, isSelected);
                        }
                    }
                }
                else
                {
                    unlockEntry.Hide();
                }
            }
        }
    }
    
    public Vector3 GetGoToPosition()
    {
        return transform.position + BlueprintBase.instance.cameraGoToOffset;
    }

    /// <summary>
    /// Owns one lazily loaded prefab instance; Show and Hide can be called at any time, and a
    /// request made while loading is remembered until the instance exists.
    /// </summary>
    [global::System.Serializable]
    public class UnlockEntry : FastPollableManager.IPollableUpdate
    {
        public AssetBundleReference asset;

        public Transform parent;

        public IntRange levelRange;

        [global::UnityEngine.HideInInspector]
        public ButtonLevel buttonLevel;

        /// <summary>
        /// Created once and reused, so the entry can be registered and unregistered repeatedly.
        /// </summary>
        private LinkedListNode<FastPollableManager.IPollableUpdate> node;

        /// <summary>
        /// True while registered for polling.
        /// </summary>
        private bool updating;

        private AssetBundleLoadAssetOperation loadingOp;

        private BuildingState lastState;

        private bool lastSelected;

        public void Show(BuildingState state, bool isSelected = false)
        {
            // Stored first, so a prefab that is still loading is shown in the latest requested
            // state.
            lastState = state;
            lastSelected = isSelected;
            if (buttonLevel != null)
            {
                buttonLevel.Show(state, isSelected);
            }
            else
            {
                // Each Show without an instance starts a new load, replacing loadingOp.
                Load();
            }
        }

        public void Hide()
        {
            if (buttonLevel != null)
            {
                buttonLevel.Hide();
            }
            // Unload releases the operation and destroys the instance, so the next Show loads
            // again.
            Unload();
        }

        private void Load()
        {
            if (node == null)
            {
                node = new LinkedListNode<FastPollableManager.IPollableUpdate>(this);
            }
            loadingOp = asset.Load();
            // Unregistering first keeps the node registered at most once when Load runs again
            // before an earlier load finished.
            if (updating)
            {
                FastPollableManager.Unregister(node);
            }
            FastPollableManager.Register(node);
            updating = true;
        }

        private void Unload()
        {
            // Returns when no load was started; loadingOp stays set after a completed load, so an
            // existing instance is still destroyed here.
            if (loadingOp == null)
            {
                return;
            }
            loadingOp.Unload();
            loadingOp = null;
            if (updating)
            {
                updating = false;
                FastPollableManager.Unregister(node);
            }
            if (buttonLevel != null)
            {
                UnityEngine.Object.DestroyObject(buttonLevel.gameObject);
                buttonLevel = null;
            }
        }

        public void OnUpdate()
        {
            // Waits until the operation is done, and does nothing once an instance exists.
            if (!(buttonLevel == null) || loadingOp == null || !loadingOp.IsDone())
            {
                return;
            }
            GameObject gameObject = AssetBundleManager.ConvertObject<GameObject>(loadingOp.GetAsset());
            gameObject = (GameObject)UnityEngine.Object.Instantiate(gameObject);
            MaintainPrefabTransform(gameObject, parent);
            buttonLevel = gameObject.GetComponent<ButtonLevel>();
            // Polling stops once the instance exists; later Show calls go straight to it.
            FastPollableManager.Unregister(node);
            updating = false;
            buttonLevel.Show(lastState, lastSelected);
        }

        /// <summary>
        /// SetParent keeps the world pose and so changes local values; restoring the saved values
        /// keeps the prefab's authored local transform under parent.
        /// </summary>
        private void MaintainPrefabTransform(GameObject go, Transform parent)
        {
            Transform transform = go.transform;
            Vector3 localPosition = transform.localPosition;
            Quaternion localRotation = transform.localRotation;
            Vector3 localScale = transform.localScale;
            transform.SetParent(parent);
            transform.localScale = localScale;
            transform.localRotation = localRotation;
            transform.localPosition = localPosition;
        }
    }
}
