/*
 * Square grid of booleans packed 32 to an int and addressed by flat index or by (x, y). Neighbors
 * packs the eight cells around one cell into a bit mask. GetNeightbors fills that mask through the
 * bounds-aware GetSafe, and Neighbors.GetRandom then picks a direction whose bit has a wanted
 * value.
 */
using UnityEngine;

[System.Serializable]
public class BitGrid
{
    /// <summary>
    /// Bits 0 to 7 are NW, N, NE, E, W, SW, S, SE; dirTable lists offsets in the same order, so a
    /// bit index maps straight to its direction.
    /// </summary>
    public class Neighbors
    {
        public int values = 0;

        public bool northWest
        {
            get { return ((values & 1) != 0); }
            set { if (value) values |= 1; else values &= ~1; }
        }

        public bool north
        {
            get { return ((values & 2) != 0); }
            set { if (value) values |= 2; else values &= ~2; }
        }

        public bool northEast
        {
            get { return ((values & 4) != 0); }
            set { if (value) values |= 4; else values &= ~4; }
        }

        public bool east
        {
            get { return ((values & 8) != 0); }
            set { if (value) values |= 8; else values &= ~8; }
        }

        public bool west
        {
            get { return ((values & 16) != 0); }
            set { if (value) values |= 16; else values &= ~16; }
        }

        public bool southWest
        {
            get { return ((values & 32) != 0); }
            set { if (value) values |= 32; else values &= ~32; }
        }

        public bool south
        {
            get { return ((values & 64) != 0); }
            set { if (value) values |= 64; else values &= ~64; }
        }

        public bool southEast
        {
            get { return ((values & 128) != 0); }
            set { if (value) values |= 128; else values &= ~128; }
        }

        /// <summary>
        /// Entry i is the (dx, dy) offset for bit i; y grows to the south, matching the offsets
        /// used in GetNeightbors.
        /// </summary>
        private static IntVector2[] dirTable = new IntVector2[]
        {
            new IntVector2(-1, -1),
            new IntVector2(0, -1),
            new IntVector2(1, -1),
            new IntVector2(1, 0),
            new IntVector2(-1, 0),
            new IntVector2(-1, 1),
            new IntVector2(0, 1),
            new IntVector2(1, 1), 
        };

        /// <summary>
        /// Starts at a random bit, scans all eight and wraps from 7 to 0, returning the first
        /// direction whose bit equals val. For example, with values 8 and val true, the result is
        /// (1, 0) whatever the start; if no bit matches, the result is zero.
        /// </summary>
        public IntVector2 GetRandom(bool val = false)
        {
            int peek = Random.Range(0, 8);
            for (int i = 0; i < 8; i++)
            {
                if (val == ((values & (1 << (peek))) != 0))
                {
                    return dirTable[peek];
                }
                peek++;
                if (peek > 7)
                    peek = 0;
            }

            return IntVector2.zero;
        }
    }
    /// <summary>
    /// Number of cells packed into each int of bits.
    /// </summary>
    public static int sPackSize = 32;
    public int[] bits;
    public int size;

    public void Clear()
    {
        for (int i = 0; i < bits.Length; i++)
        {
            bits[i] = 0;
        }
    }

    public bool GetBit(int x, int y)
    {
        // Row-major layout: cell (x, y) sits at y * size + x; nothing is bounds-checked.
        int index = (y * size) + x;
        return GetBit(index);
    }

    public int Length
    {
        // Capacity in bits, not size * size, because storage is rounded up to whole ints: size 5
        // has 25 cells but Length 32.
        get { return bits.Length * sPackSize; }
    }

    public bool GetBit(int index)
    {
        int pos = index / sPackSize;
        int bit = bits[pos];
        // Position inside the int; for example, index 37 gives pos 1 and localIndex 5.
        int localIndex = index - (pos * sPackSize);

        return ((bit & (1 << (localIndex))) != 0);
    }

    public void SetBit(int index, bool val)
    {
        int pos = index / sPackSize;
        int bit = bits[pos];
        int localIndex = index - (pos * sPackSize);
        if (val)
            bit = bit | (1 << (localIndex & 31));
        else
            bit = bit & ~(1 << (localIndex & 31)); 
        
        bits[pos] = bit;
    }

    public void SetBit(int x, int y, bool val)
    {
        int index = (y * size) + x;
        SetBit(index, val);
    }

    /// <summary>
    /// Off-grid cells report !val, so when GetRandom is called with the same val, it never picks a
    /// direction that leaves the grid.
    /// </summary>
    public bool GetSafe(int x, int y, int offx, int offy, bool val = false)
    {
        x = x + offx;
        y = y + offy;

        if (x < 0 || x >= size || (y < 0 || y >= size))
        {
            return !val;
        }

        return GetBit(x, y);
    }

    public void GetNeightbors(int x, int y, ref Neighbors n, bool val = false)
    {
        n.northWest = GetSafe(x, y, -1, -1, val);
        n.north = GetSafe(x, y, 0, -1, val);
        n.northEast = GetSafe(x, y, 1, -1, val);
        n.east = GetSafe(x, y, 1, 0, val);
        n.west = GetSafe(x, y, -1, 0, val);
        n.southWest = GetSafe(x, y, -1, 1, val);
        n.south = GetSafe(x, y, 0, 1, val);
        n.southEast = GetSafe(x, y, 1, 1, val);
    }

    public BitGrid(int _size)
    {
        size = _size;

        int sz = (size * size);
        // Rounds up so a partial last int is still allocated: size 10 gives 100 cells, 100 / 32 =
        // 3, and 3 * 32 < 100, so 4 ints.
        int arrSize = sz / sPackSize;

        if (arrSize * sPackSize < sz)
            arrSize++;

        bits = new int[arrSize];
    }
}
