/*
 * Asset, creatable from the Unity Assets menu, collecting the prefabs and meshes used to show map
 * nodes: resource, mission, landmark and player nodes plus decorator meshes. Header and Space only
 * arrange the inspector.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class NodeObjectFactoryConfig : ScriptableObject
{
    /// <summary>
    /// One mesh per ownership state of a node: neutral, player, enemy or ally.
    /// </summary>
    [System.Serializable]
    public class NodeFactory
    {
        public Mesh neutralState;
        public Mesh playerState;
        public Mesh enemyState;
        public Mesh allyState;
    }

    [Header( "Resource Nodes" )] [Space( 15.0f )] [SerializeField]
    public GameObject resourceNodePrefab;
    [SerializeField]
    public NodeFactory foodFactory;
    [SerializeField]
    public NodeFactory scrapFactory;
    [SerializeField]
    public NodeFactory lumberFactory;
    [SerializeField]
    public NodeFactory fuelFactory;

    [Header("Mission Nodes")][Space(15.0f)][SerializeField]
    public GameObject missionNodePrefab;

    [SerializeField]
    public Mesh clearWalker;
    [SerializeField]
    public Mesh supplyRun;

    [Space(15.0f)][Header("Landmark Nodes")] [SerializeField]
    public GameObject landmarkNodePrefab;
    /// <summary>
    /// Open landmarks vary by ownership like resources, while cooldown and locked landmarks each
    /// use a single mesh.
    /// </summary>
    [SerializeField]
    public NodeFactory openLandmarkFactory;
    [SerializeField]
    public Mesh cooldownLandmark;
    [SerializeField]
    public Mesh lockedLandmark;

    [Header( "Player Nodes" )]
    [Space( 15.0f )]
    [SerializeField]
    public GameObject playerNodePrefab;
    public AvatarBadgeDataBase avatarBadges;

    [Header( "Decorators" )] [Space( 15.0f )] [SerializeField]
    public Mesh incomingRaid;
    public Mesh peaceShield;
}
