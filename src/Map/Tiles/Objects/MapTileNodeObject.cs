/*
 * A map tile object for a tile that holds a node. It switches its listed child objects on and off,
 * and passes tile data to NodeController. Hide clears the node, re-enables the tap collider and
 * hands the object back to HidePool for reuse.
 */
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Tiles.Objects {
	public partial class MapTileNodeObject : MapTileObject, IMapSelectableNodeObject
	{
		public GameObject[] disableList;
		public Collider TapCollider;

		public void SetActiveState(bool state)
		{
			for (int i = 0; i < disableList.Length; i++) {
				disableList[i].SetActive(state);
			}
		}

		/// <summary>
		/// Children start hidden until Show is called.
		/// </summary>
		void Start()
		{
			SetActiveState(false);
		}

		public INodeData Node
		{
			// Null while no tile data is set.
			get { return TileData == null ? null : TileData.Node; }
		}

		public override void Select()
		{
		}

		public override void Deselect()
		{
		}
		
		#region ITileObject
		public virtual void SetTileData(TileData n)
		{
			TileData = n;
			NodeController.SetNode(n);
		}

		public void Show()
		{
			SetActiveState(true);
		}
		
		public void Hide()
		{
			SetActiveState(false);
			NodeController.SetNode(null);
			ReturnToPool();
		}
		#endregion

		#region ITileObject
		public void ReturnToPool()
		{
			if (TapCollider != null) {
				TapCollider.enabled = true;
			}
			Deselect();
			HidePool.instance.Recycle(gameObject);
		}
		#endregion

		ITileData IMapSelectableNodeObject.TileData {
			get { return TileData;}
		}
	}
}
