using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* on a region's nav grid, MapNavData.navData, where a set bit blocks a cell. A step goes to one
/// of the eight neighbours; a diagonal step needs both cells beside it open, so a path never cuts
/// a blocked corner. One finder is kept per squad and reused for every search.
/// </summary>
public class PathFinderFast
{
    private struct OpenEntry
    {
        public float F;
        public int Index;
    }

    private const float kDiagonalCost = 1.41421356f;

    private static readonly int[] sStepX = { 0, 1, 0, -1, 1, 1, -1, -1 };
    private static readonly int[] sStepY = { -1, 0, 1, 0, -1, 1, 1, -1 };

    private readonly int gridSize;
    private readonly PathFinderNodeFast[] nodes;

    /// <summary>
    /// A binary heap, lowest F first. A cell whose cost improves is pushed again, and the stale
    /// entry is skipped when it comes out after the cell has been closed.
    /// </summary>
    private readonly List<OpenEntry> open;

    private readonly HeuristicFormula formula = HeuristicFormula.DiagonalShortCut;

    /// <summary>
    /// gridSize is the number of nav cells along each side of a region.
    /// </summary>
    public PathFinderFast(int gridSize)
    {
        this.gridSize = gridSize;
        nodes = new PathFinderNodeFast[gridSize * gridSize];
        open = new List<OpenEntry>(gridSize * 4);
    }

    /// <summary>
    /// Fills path with the world positions of the centres of the cells from start to end, in
    /// region, with end first and start last. Returns false, leaving path empty, when end cannot be
    /// reached or either cell lies outside the grid.
    /// </summary>
    public bool FindPath(MapNavData navData, ref NavVector start, ref NavVector end, List<Vector3> path, RegionVector region)
    {
        path.Clear();

        if (!InGrid(start.x, start.y) || !InGrid(end.x, end.y))
        {
            return false;
        }

        Array.Clear(nodes, 0, nodes.Length);
        open.Clear();

        BitGrid blocked = navData.navData;
        int startIndex = start.y * gridSize + start.x;
        int endIndex = end.y * gridSize + end.x;

        nodes[startIndex].G = 0f;
        nodes[startIndex].PX = (ushort)start.x;
        nodes[startIndex].PY = (ushort)start.y;
        nodes[startIndex].Status = (byte)PathFinderNodeType.Open;
        Push(startIndex, Heuristic(start.x, start.y, end));

        while (open.Count > 0)
        {
            int current = Pop();
            if (nodes[current].Status == (byte)PathFinderNodeType.Close)
            {
                continue;
            }
            nodes[current].Status = (byte)PathFinderNodeType.Close;

            if (current == endIndex)
            {
                BuildPath(navData, endIndex, startIndex, path, region);
                return true;
            }

            int x = current % gridSize;
            int y = current / gridSize;

            for (int i = 0; i < sStepX.Length; i++)
            {
                int nx = x + sStepX[i];
                int ny = y + sStepY[i];

                if (!InGrid(nx, ny) || blocked.GetBit(nx, ny))
                {
                    continue;
                }

                bool diagonal = sStepX[i] != 0 && sStepY[i] != 0;
                if (diagonal && (blocked.GetBit(nx, y) || blocked.GetBit(x, ny)))
                {
                    continue;
                }

                int next = ny * gridSize + nx;
                if (nodes[next].Status == (byte)PathFinderNodeType.Close)
                {
                    continue;
                }

                float g = nodes[current].G + (diagonal ? kDiagonalCost : 1f);
                if (nodes[next].Status == (byte)PathFinderNodeType.Open && g >= nodes[next].G)
                {
                    continue;
                }

                float f = g + Heuristic(nx, ny, end);
                nodes[next].G = g;
                nodes[next].F = f;
                nodes[next].PX = (ushort)x;
                nodes[next].PY = (ushort)y;
                nodes[next].Status = (byte)PathFinderNodeType.Open;
                Push(next, f);
            }
        }

        return false;
    }

    private bool InGrid(int x, int y)
    {
        return x >= 0 && y >= 0 && x < gridSize && y < gridSize;
    }

    /// <summary>
    /// Walks the parents back from end, so the path comes out end first.
    /// </summary>
    private void BuildPath(MapNavData navData, int endIndex, int startIndex, List<Vector3> path, RegionVector region)
    {
        Vector3 origin = region.ToWorldPosition();
        origin.x += MapNavData.subStep * 0.5f;
        origin.z += MapNavData.subStep * 0.5f;

        int index = endIndex;
        while (true)
        {
            NavVector cell = new NavVector(index % gridSize, index / gridSize);
            path.Add(origin + navData.SubdivisionToPosition(cell));

            if (index == startIndex)
            {
                break;
            }
            index = nodes[index].PY * gridSize + nodes[index].PX;
        }
    }

    private float Heuristic(int x, int y, NavVector end)
    {
        float dx = Mathf.Abs(x - end.x);
        float dy = Mathf.Abs(y - end.y);

        switch (formula)
        {
            case HeuristicFormula.Manhattan:
                return dx + dy;
            case HeuristicFormula.MaxDXDY:
                return Mathf.Max(dx, dy);
            case HeuristicFormula.Euclidean:
                return Mathf.Sqrt(dx * dx + dy * dy);
            case HeuristicFormula.EuclideanNoSQR:
                return dx * dx + dy * dy;
            default:
                // DiagonalShortCut: diagonal steps for the shorter axis, straight ones for the
                // rest, which is what the cheapest open path costs.
                float diagonal = Mathf.Min(dx, dy);
                return diagonal * kDiagonalCost + (Mathf.Max(dx, dy) - diagonal);
        }
    }

    private void Push(int index, float f)
    {
        open.Add(new OpenEntry { F = f, Index = index });

        int child = open.Count - 1;
        while (child > 0)
        {
            int parent = (child - 1) / 2;
            if (open[parent].F <= open[child].F)
            {
                break;
            }
            Swap(parent, child);
            child = parent;
        }
    }

    private int Pop()
    {
        int index = open[0].Index;

        int last = open.Count - 1;
        open[0] = open[last];
        open.RemoveAt(last);

        int parent = 0;
        while (true)
        {
            int left = parent * 2 + 1;
            int right = left + 1;
            int smallest = parent;

            if (left < open.Count && open[left].F < open[smallest].F)
            {
                smallest = left;
            }
            if (right < open.Count && open[right].F < open[smallest].F)
            {
                smallest = right;
            }
            if (smallest == parent)
            {
                break;
            }
            Swap(parent, smallest);
            parent = smallest;
        }

        return index;
    }

    private void Swap(int a, int b)
    {
        OpenEntry entry = open[a];
        open[a] = open[b];
        open[b] = entry;
    }
}
