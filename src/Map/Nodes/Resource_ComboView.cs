/*
 * Shows a resource node whose mesh depends on its resource type and on which side occupies it,
 * plus a raid counter decoration. SetResourceType and SetState each change one half of a cached
 * pair and call SetMesh. SetMesh picks the factory for the type and the mesh for the occupant, and
 * does nothing when neither value changed. SetRaidCounter stores the count and shows or hides the
 * decorator and its text.
 */
using ServerData.Commerce;

namespace Map.Nodes {

	using ServerData.Map.Nodes;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	public class Resource_ComboView : MonoBehaviour, IOccupiedForceView, IRaidingPartiesView, IResourceNodeView {
		[Header("Mesh Pointer")]
		public MeshFilter NodeMesh;
		public NodeObjectFactoryConfig factory;
		
		[Header("Text Pointer")]
		public TMP_Text ResourceValueLabel;

		[Header("Decorator Pointer")]
		public MeshFilter DecoratorMesh;
		private GameObject DecoratorObject;
		public TMP_Text RaidCount;
		/// <summary>
		/// Together with lastForceState, this lets SetMesh skip repeat calls. Both start at their
		/// enum defaults, so a first call that matches those defaults leaves the mesh untouched.
		/// </summary>
		private ResourceNode.ResourceType lastType;
		private OccupiedForce lastForceState;
		private int raidCount;
		
		public void EvaluateDecoratorMesh()
		{
			// A positive count shows the incoming-raid mesh and the number; a count of zero or
			// less hides the decorator and clears the text.
			if (raidCount > 0) {
				SetDecoratorMesh(true);
				if (DecoratorMesh != null) {
					DecoratorMesh.sharedMesh = factory.incomingRaid;
				}
				if (RaidCount != null) {
					RaidCount.text = raidCount.ToString();
				}
			} else {
				SetDecoratorMesh(false);
				if (RaidCount != null) {
					RaidCount.text = string.Empty;
				}
			}
		} 
		
		public void SetDecoratorMesh(bool on)
		{
			// The decorator's GameObject is taken from DecoratorMesh the first time it is needed
			// and then kept.
			if (DecoratorObject == null && DecoratorMesh != null) {
				DecoratorObject = DecoratorMesh.gameObject;
			}
			if (DecoratorMesh != null) {
				DecoratorObject.SetActive(on);
			}
		}
		
		/// <summary>
		/// The factory parameter hides the field of the same name, so meshes come from the one
		/// passed in; any other force value leaves the mesh as it is.
		/// </summary>
		public void SwitchMeshByState(NodeObjectFactoryConfig.NodeFactory factory, OccupiedForce force)
		{
			switch (force) {
				case OccupiedForce.NONE:
					NodeMesh.sharedMesh = factory.neutralState;
					break;
				case OccupiedForce.PLAYER:
					NodeMesh.sharedMesh = factory.playerState;
					break;
				case OccupiedForce.ENEMY:
					NodeMesh.sharedMesh = factory.enemyState;
					break;
				case OccupiedForce.ALLY:
					NodeMesh.sharedMesh = factory.allyState;
					break;
			}
		}
		
		public void SetMesh(ResourceNode.ResourceType res, OccupiedForce force)
		{
			if (lastType == res && lastForceState == force) {
				return;
			}
			lastType = res;
			lastForceState = force;
			if (res == ResourceNode.ResourceType.Food) {
				SwitchMeshByState(factory.foodFactory, force);
			} else if (res == ResourceNode.ResourceType.Salvage) {
				SwitchMeshByState(factory.scrapFactory, force);
			} else if (res == ResourceNode.ResourceType.Lumber) {
				SwitchMeshByState(factory.lumberFactory, force);
			} else if (res == ResourceNode.ResourceType.Fuel) {
				SwitchMeshByState(factory.fuelFactory, force);
			}
		}
		#region IResourceNodeView
		public void SetResourceType(ResourceNode.ResourceType nodeType)
		{
			SetMesh(nodeType, lastForceState);
		}

		public void SetResources(int value)
		{
			ResourceValueLabel.text = AmountToString(value);
		}
		private string AmountToString(int value)
		{
			if (value >= 1000 * 1000) {
				return string.Format("{0:0.0}m", value / (1000f * 1000));
			}
			if (value >= 10000) {
				return string.Format("{0:0.0}k", value / (1000f));
			}
			return value.ToString();
		}
		#endregion
		
		#region IOccupiedForceView
		public void SetState(OccupiedForce state)
		{
			SetMesh(lastType, state);
		}
		#endregion
		
		public void SetRaidCounter(int count)
		{
			raidCount = count;
			EvaluateDecoratorMesh();
		}
		
		
	}
}
