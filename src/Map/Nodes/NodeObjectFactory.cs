/*
 * Prepares pooled map objects for nodes and picks base prefabs by size and level. Awake
 * preallocates pooled TileVisibleObject holders, Start fills the hide pool with icon and base
 * prefabs, and GetBaseConfig looks up a prefab pair in the size-by-level BaseConfigs table.
 */
using System;
using ServerData.Map.Nodes;
using UnityEngine;

namespace Map.Nodes
{
    public partial class NodeObjectFactory : MonoBehaviour
    {
        public VirtualizeScene Scene;

        public GameObject ResourceIconPrefab;
        public GameObject LandmarkIconPrefab;
        public GameObject ClearWalkerMissionIconPrefab;
        public GameObject SupplyRunMissionIconPrefab;
        public GameObject InfestedCacheIconPrefab;

        public PlayerBase baseFoodPrefab;
        public PlayerBase baseLumberPrefab;
        public PlayerBase baseSalvagePrefab;
        public PlayerBase baseFuelPrefab;
        public PlayerBase baseClearWalkerMissionPrefab;
        public PlayerBase baseSupplyRunMissionPrefab;
        public PlayerBase baseInfestedHummer;
        public PlayerBase baseInfestedTruck;
        
        public LandmarkData.LandmarkBasePrefabs landmarkBasePrefabs;

        [Serializable]
        public class BaseConfig
        {
            [Serializable]
            public class LevelConfig
            {
                public GameObject IconPrefab;
                public PlayerBase BasePrefab;
            }

            public LevelConfig[] Levels;
        }

        /// <summary>
        /// Indexed first by base size, then by level within each size.
        /// </summary>
        public BaseConfig[] BaseConfigs;

        public partial class TileVisibleObject : ClassPool<TileVisibleObject>
        {
            /// <summary>
            /// Pairs the UI icon and the world base shown for one tile.
            /// </summary>
            public GameObject uiObject;
            public PlayerBase worldObject;
        }

        private void Awake()
        {
            // Runs in Awake so the holders exist before any Start.
            ClassPool<TileVisibleObject>.Preallocate( 500 );
        }

        private void Start()
        {
            var hidePool = HidePool.instance;

            // These fixed prefabs must all be assigned in the inspector, since each is read
            // without a check; the counts are instances preallocated per prefab.
            hidePool.Preallocate(ResourceIconPrefab, 80);
            hidePool.Preallocate(LandmarkIconPrefab, 8);
            hidePool.Preallocate(ClearWalkerMissionIconPrefab, 40);
            hidePool.Preallocate(SupplyRunMissionIconPrefab, 40);

            hidePool.Preallocate(baseFoodPrefab.gameObject, 50);
            hidePool.Preallocate(baseLumberPrefab.gameObject, 8);
            hidePool.Preallocate(baseSalvagePrefab.gameObject, 50);
            hidePool.Preallocate(baseFuelPrefab.gameObject, 50);
            hidePool.Preallocate(baseClearWalkerMissionPrefab.gameObject, 25);
            hidePool.Preallocate(baseSupplyRunMissionPrefab.gameObject, 25);
            
            for (int i = 0; i < BaseConfigs.Length; ++i)
            {
                var lvl1 = BaseConfigs[i];
                
                for (int j = 0; j < lvl1.Levels.Length; ++j)
                {
                    var lvl2 = lvl1.Levels[j];
                    // A level entry may leave either prefab empty; empty ones are skipped and
                    // every assigned one gets 80 instances.
                    if (lvl2.BasePrefab != null)
                        hidePool.Preallocate(lvl2.BasePrefab.gameObject, 80);

                    if (lvl2.IconPrefab != null)
                        hidePool.Preallocate(lvl2.IconPrefab, 80);
                }
            }
        }

        /// <summary>
        /// Only indices past the end are clamped to the last entry, e.g. with 3 sizes a sizeTarget
        /// of 5 reads size 2; negative indices are not clamped. Returns null when the table or that
        /// size's level list is missing or empty.
        /// </summary>
        public BaseConfig.LevelConfig GetBaseConfig(int sizeTarget, int levelTarget)
        {
            if (BaseConfigs == null || BaseConfigs.Length == 0)
            {
                return null;
            }

            if (sizeTarget >= BaseConfigs.Length)
            {
                sizeTarget = BaseConfigs.Length - 1;
            }

            var sizeConfig = BaseConfigs[sizeTarget];

            if (sizeConfig.Levels == null || sizeConfig.Levels.Length == 0)
            {
                return null;
            }

            if (levelTarget >= sizeConfig.Levels.Length)
            {
                levelTarget = sizeConfig.Levels.Length - 1;
            }

            return sizeConfig.Levels[levelTarget];
        }
    }
}
