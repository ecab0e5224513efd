using UnityEngine;

/// <summary>
/// Buckets agents by the grid cell of a box their position falls in, so nearby agents can be
/// found without looking at all of them. Each agent carries its own IntrusiveNode, which links it
/// into its cell's list; adding and removing allocate nothing. Positions outside the box count
/// for the nearest edge cell.
/// </summary>
public class SpacialHash {
	/// <summary>
	/// An agent's link in a cell list; next walks on to the following agent of the same cell.
	/// </summary>
	public class IntrusiveNode {
		public MonoBehaviour owner;
		public IntrusiveNode next;
		public IntrusiveNode prev;

		/// <summary>
		/// The cell the node is linked into, or -1 while it is in none.
		/// </summary>
		public int cell = -1;

		public IntrusiveNode(MonoBehaviour owner) {
			this.owner = owner;
		}
	}

	private readonly int cellsX;
	private readonly int cellsY;
	private readonly int cellsZ;
	private Bounds bounds;
	private readonly Vector3 cellSize;
	private readonly IntrusiveNode[] cells;

	/// <summary>
	/// Splits box into cellsX by cellsY by cellsZ cells.
	/// </summary>
	public SpacialHash(int cellsX, int cellsY, int cellsZ, Bounds box) {
		this.cellsX = cellsX;
		this.cellsY = cellsY;
		this.cellsZ = cellsZ;
		bounds = box;
		cellSize = new Vector3(box.size.x / cellsX, box.size.y / cellsY, box.size.z / cellsZ);
		cells = new IntrusiveNode[cellsX * cellsY * cellsZ];
	}

	/// <summary>
	/// Moves the box to a new centre; nodes move to their new cells on the next UpdateGameObjects.
	/// </summary>
	public void Recenter(Vector3 center) {
		bounds.center = center;
	}

	public void Add(MonoBehaviour owner, IntrusiveNode node) {
		node.owner = owner;
		Link(node, CellOf(owner.transform.position));
	}

	/// <summary>
	/// Unlinks the node from its cell; a node in no cell is left alone.
	/// </summary>
	public void Remove(IntrusiveNode node) {
		if(node.cell < 0) return;

		if(node.prev != null) node.prev.next = node.next;
		else cells[node.cell] = node.next;
		if(node.next != null) node.next.prev = node.prev;

		node.next = null;
		node.prev = null;
		node.cell = -1;
	}

	/// <summary>
	/// The first node of the cell at position's cell plus offset, or null when that cell lies
	/// outside the box or holds no agent.
	/// </summary>
	public IntrusiveNode GetOrNull(Vector3 position, IntVector3 offset) {
		Vector3 local = position - bounds.min;
		int x = Mathf.FloorToInt(local.x / cellSize.x) + offset.x;
		int y = Mathf.FloorToInt(local.y / cellSize.y) + offset.y;
		int z = Mathf.FloorToInt(local.z / cellSize.z) + offset.z;

		if(x < 0 || y < 0 || z < 0 || x >= cellsX || y >= cellsY || z >= cellsZ) return null;

		return cells[Index(x, y, z)];
	}

	/// <summary>
	/// Moves every node whose owner has left its cell into the cell it is in now. A node moved on
	/// to a later cell is met again there, already in place.
	/// </summary>
	public void UpdateGameObjects() {
		for(int i = 0; i < cells.Length; i++) {
			IntrusiveNode node = cells[i];
			while(node != null) {
				IntrusiveNode next = node.next;
				int cell = CellOf(node.owner.transform.position);
				if(cell != i) {
					Remove(node);
					Link(node, cell);
				}
				node = next;
			}
		}
	}

	private void Link(IntrusiveNode node, int cell) {
		node.cell = cell;
		node.prev = null;
		node.next = cells[cell];
		if(node.next != null) node.next.prev = node;
		cells[cell] = node;
	}

	private int CellOf(Vector3 position) {
		Vector3 local = position - bounds.min;
		int x = Mathf.Clamp(Mathf.FloorToInt(local.x / cellSize.x), 0, cellsX - 1);
		int y = Mathf.Clamp(Mathf.FloorToInt(local.y / cellSize.y), 0, cellsY - 1);
		int z = Mathf.Clamp(Mathf.FloorToInt(local.z / cellSize.z), 0, cellsZ - 1);
		return Index(x, y, z);
	}

	private int Index(int x, int y, int z) {
		return (y * cellsZ + z) * cellsX + x;
	}
}
