/*
 * Displays a map resource node. SetResourceType swaps the mesh, the sprite and the layer of the
 * whole object tree to match the resource kind, and SetResources writes a shortened amount to the
 * label. Warning 618, for use of obsolete members, is silenced for the file.
 */
#pragma warning disable 618

namespace Map.Nodes {
	using ServerData.Map.Nodes;
	using TMPro;
	using UnityEngine;
	public class ResourceNodeView : MonoBehaviour, IResourceNodeView
	{
		public TextMeshPro ResourceValueLabel;
		public SpriteRenderer Sprite;
		public MeshFilter NodeMesh;
		public GameObject RootObject;
		public Sprite FoodSprite;
		public Sprite FuelSprite;
		public Sprite LumberSprite;
		public Sprite SalvageSprite;
		public Mesh FoodMesh;
		public Mesh FuelMesh;
		public Mesh LumberMesh;
		public Mesh SalvageMesh;
		public void SetResourceType(ResourceNode.ResourceType nodeType)
		{
			// Any other type value leaves the mesh, sprite and layer unchanged.
			switch (nodeType) {
				case ResourceNode.ResourceType.Food:
					NodeMesh.sharedMesh = FoodMesh;
					Sprite.sprite = FoodSprite;
					RootObject.transform.SetLayerRecursive(LayerMask.NameToLayer("ui_world_food"));
					break;
				case ResourceNode.ResourceType.Fuel:
					NodeMesh.sharedMesh = FuelMesh;
					Sprite.sprite = FuelSprite;
					RootObject.transform.SetLayerRecursive(LayerMask.NameToLayer("ui_world_fuel"));
					break;
				case ResourceNode.ResourceType.Lumber:
					NodeMesh.sharedMesh = LumberMesh;
					Sprite.sprite = LumberSprite;
					RootObject.transform.SetLayerRecursive(LayerMask.NameToLayer("ui_world_lumber"));
					break;
				case ResourceNode.ResourceType.Salvage:
					NodeMesh.sharedMesh = SalvageMesh;
					Sprite.sprite = SalvageSprite;
					RootObject.transform.SetLayerRecursive(LayerMask.NameToLayer("ui_world_salvage"));
					break;
			}
		}
		public void SetResources(int value)
		{
			ResourceValueLabel.text = AmountToString(value);
		}
		private string AmountToString(int value)
		{
			// Amounts of a million or more are shown in millions with one decimal, so 2,500,000
			// becomes "2.5m". From 10,000 up they are shown in thousands, so 12,345 becomes
			// "12.3k". Lower values, negatives included, are printed whole, so 9,999 stays "9999".
			if (value >= 1000 * 1000) {
				return string.Format("{0:0.0}m", value / (1000f * 1000));
			}
			if (value >= 10000) {
				return string.Format("{0:0.0}k", value / (1000f));
			}
			return value.ToString();
		}
	}
}
