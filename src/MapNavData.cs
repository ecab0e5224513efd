/*
 * Holds navigation and camera data for a 16x16-tile region. That data is a 64x64 bit grid of
 * blocked cells, per-tile open-space and camera-height codes packed into int arrays, and packed
 * landing points. Queries turn world positions into tile or cell coordinates, decode the packed
 * arrays, and step rays through them. GetAttackSpawnPosition searches outward from a cell for a
 * free spot. Gizmos are drawn shifted by -80 on x and z, the inverse of the +80 that
 * GetLandingPosition adds.
 */
using UnityEngine;
using System;

public class MapNavData : MonoBehaviour
{
	/// <summary>
	/// Bit values, but OnDrawGizmos tests with ==, so only one mode is drawn at a time.
	/// </summary>
	public enum DebugMode
	{
		kNone				= 0,
		kShowCameraHeights	= 1 << 0,
		kShowBirdHeights	= 1 << 1,
		kShowLandingSpots	= 1 << 2,
		kShowNavData		= 1 << 3,
	}
	
	public static DebugMode debugMode = 0;

	public FlockConfig flockConfig;

	public BitGrid navData = new BitGrid(64);

	[NonSerialized]
	public BitGrid baseData = new BitGrid(64);

	/// <summary>
	/// 256 tiles, one byte each, packed four to an int.
	/// </summary>
	public int[] openSpaces	= new int[64];

	/// <summary>
	/// 256 tiles at 2 bits each, packed 16 to an int.
	/// </summary>
	public int[] camHeights	= new int[16];
	public float camHeightScale = 4;

	public float clearSpacePercentage = 1;

	/// <summary>
	/// Flat triples of x, y, z in fixed point; the count is Length/3.
	/// </summary>
	public short[] landingPositions = new short[0];

	public int landingPositionCount { get { return landingPositions.Length / 3; } }

	public float flockDensityMod = 1f;

	public Vector3 GetLandingPosition(int index, RegionVector rv)
	{
		float scale = PackedTransform.sPositionScale;

		index = index * 3;

		Vector3 basePos = rv.ToWorldPosition();

		basePos.x += 80;
		basePos.z += 80;

		// Each short is divided by sPositionScale and added to the region origin shifted by 80.
		return basePos + new Vector3(
			landingPositions[index+0] / scale,
			landingPositions[index+1] / scale,
			landingPositions[index+2] / scale);
	}

	public IntVector3 GetOpenSpace(LocalTile tv)
	{
		int pos = tv.y*16+tv.x;

		int i = pos/4;
		int r = pos - i*4;
		int f = openSpaces[i];

		// Tile (5,2) gives pos 37: int 9, byte 1, bits 8–15. The low 2 bits are t, the next 2 are
		// l, and the top 4 are h.
		byte d = (byte)(f >> (r*8));

		int t = (d>>0) & 3;
		int l = (d>>2) & 3;
		int h = (d>>4) & 15;

		return new IntVector3(t, l, h);
	}

	public float GetCamHeight(LocalTile tv)
	{
		int	pos	= tv.y*16+tv.x;
		int	i	= pos/16;
		int	r	= pos-i*16;
		int d	= camHeights[i];

		// Tile pos 37 reads int 2, bits 10–11. The 2-bit code gives a height of 6 + code*scale: 6,
		// 10, 14 or 18 at scale 4.
		int h = (byte)(d>>(r*2));
		int t = (h>>0) & 3;

		return camHeightScale * (float)t + 6;
	}

	public bool InsideHeightfield(Vector3 origin)
	{
		const int kSize = 16;

		WorldTile	wt = new WorldTile(origin);
		LocalTile	rt = wt.ToTileVector();

		// Points outside the region count as inside the heightfield.
		if(rt.x < 0 || rt.y < 0 || rt.x >= kSize || rt.y >= kSize)
			return true;

		float height	= GetCamHeight(rt);

		return height >= origin.y;
	}

	public bool RaycastHeightField(Vector3 origin, Vector3 direction, float maxDistance)
	{
		const int kSize = 16;

		float d	= 0;
		
		while(d < maxDistance)
		{
			// Steps a whole tile before the first test, so the origin's own tile is skipped.
			// Leaving the region or reaching a camera height at or above the ray counts as a hit.
			d	+= LocalTile.sTileSize;
			origin	+= direction*LocalTile.sTileSize;

			WorldTile	wt = new WorldTile(origin);
			LocalTile	rt = wt.ToTileVector();

			if(rt.x < 0 || rt.y < 0 || rt.x >= kSize || rt.y >= kSize)
				return true;

			float height	= GetCamHeight(rt);

			if(height >= origin.y)
				return true;
		}

		return false;
	}

	public NavVector GetNavVector(Vector3 position)
	{
		WorldTile wt = new WorldTile(position);

		position -= wt.ToRegionVector().ToWorldPosition();

		// Four nav cells per tile edge, so 16 tiles map onto the 64-cell grid.
		float scl = (LocalTile.sTileSize/4f);

		float x = position.x / scl;
		float z = position.z / scl;

		NavVector nv = new NavVector((int)x, (int)z);

		return nv;
	}

	public float RaycastNavData(Vector3 origin, Vector3 direction, float maxDistance)
	{
		float d = 0f;
		
		// Half-cell steps, so a blocked cell is not stepped over.
		float kStepDistance = LocalTile.sTileSize / 4f * 0.5f;

		while(d < maxDistance)
		{
			d	+= kStepDistance;

			origin += direction * kStepDistance;

			NavVector nv = GetNavVector(origin);

			const int kSize = 64;

			if(nv.x < 0 || nv.y < 0 || nv.x >= kSize || nv.y >= kSize)
				return d;

			if(navData.GetBit(nv.x, nv.y))
				return d;
		}

		// Returns the distance to the first blocked or out-of-grid point. With no hit it returns
		// at least maxDistance, which can be passed by up to one step.
		return d;
	}

	public void SetBase(NavVector pos, int size, bool val)
	{
		for(int x = 0; x < size; ++x)
		{
			for(int y = 0; y < size; ++y)
			{
				int	lx = pos.x+x;
				int	ly = pos.y+y;

				// Only the high edge is clamped; cells past it collapse onto the last row or
				// column.
				lx = Mathf.Min(lx, baseData.size-1);
				ly = Mathf.Min(ly, baseData.size-1);

				int	lxy	= ly * baseData.size + lx;
				
				baseData.SetBit(lxy, val);
			}
		}
	}
	
	public static float subStep = 2.5f;

	public Vector3	SubdivisionToPosition(NavVector loc)
	{
		float x = loc.x*subStep;
		float z = loc.y*subStep;

		return new Vector3(x, 0f, z);
	}

	/// <summary>
	/// Five offsets per axis form 24 search directions, with the zero pair skipped.
	/// </summary>
	float[] vls = {-1f, -0.5f, 0f, +0.5f, +1f};
	
	public NavVector GetAttackSpawnPosition(NavVector nv, Vector3 source, Vector3 target, int baseSize = 2, int max = 16)
	{
		Vector3	stv = target-source;

		NavVector	ns = NavVector.zero;
		// A random start in the 5x5 loop changes which direction wins ties.
		int bx = UnityEngine.Random.Range(0, 5);
		int by = UnityEngine.Random.Range(0, 5);
		
		float	br = 0;
		
		for(int x = 0; x < 5; ++x)
		{
			for(int y = 0; y < 5; ++y)
			{
				int lx = x+bx;
				int ly = y+by;
				
				if(lx >= 5) lx -= 5;
				if(ly >= 5) ly -= 5;

				float	vx = vls[lx];
				float	vy = vls[ly];

				if(vx == 0f && vy == 0f)
					continue;

				float ao = Vector3.Dot(stv, new Vector3(vx, 0, vy).normalized);

				// Score weight: alignment with target-source, plus 2. Directions scoring 0 or less
				// can never beat br, which starts at 0.
				float ac = ao + 2f;

				for(int r = 1; r <= max; ++r)
				{
					// Truncation keeps half steps small: direction (1, 0.5) at r = 3 reaches
					// offset (3, 1).
					int	px = (int)(vx * r);
					int	py = (int)(vy * r);
					
					bool	ib = false;
					
					// Base cells are ignored within baseSize of the start.
					if(r > baseSize)
						ib	= baseData.GetSafe(nv.x, nv.y, px, py);
					
					bool	im = navData.GetSafe(nv.x, nv.y, px, py) || ib;
					
					// The first blocked cell ends this direction; cells beyond it are never
					// considered.
					if(im)
						break;

					float	vl = r * ac;
					
					if(vl > br)
					{
						ns.x = nv.x+px;
						ns.y = nv.y+py;

						br = vl;

						// Reaching max on a new best returns at once. If nothing scores above 0,
						// NavVector.zero is returned.
						if(r == max)
							return ns;
					}
				}
			}
		}

		return ns;
	}

	public void OnDrawGizmos()
	{
		Vector3 gizmoOrigin = transform.position;
		gizmoOrigin -= new Vector3(80, 0, 80);

		// navData
		if(MapNavData.debugMode==MapNavData.DebugMode.kShowBirdHeights)
		{
			// Cells where navData is clear are drawn at height 0. The colors come from position
			// and height only.
			int i = 64;
			
			float scl = (LocalTile.sTileSize/4f);

			for(int x = 0; x < i; ++x)
			{
				for(int y = 0; y < i; ++y)
				{
					LocalTile	t = new LocalTile(x/4, y/4);
					
					float h	= GetCamHeight(t);
					bool b	= navData.GetBit(x, y);

					if(b == false)
						h = 0;

					Vector3	v = new Vector3(x*scl, h, y*scl);
					
					v += gizmoOrigin;

					v.x += scl*0.5f;
					v.y += scl*0.5f;

					Gizmos.color = new Color(Mathf.Repeat(v.x*17.31f + h, 1f), Mathf.Repeat(v.y* 7.31f + h, 1f), Mathf.Repeat(v.z * 3.31f + h, 1f));

					Gizmos.DrawCube(v, new Vector3(scl, 0.2f, scl));
				}
			}
		}
		
		if(MapNavData.debugMode==MapNavData.DebugMode.kShowCameraHeights)
		{
			Gizmos.color = Color.red;

			for(int x = 0; x < 16; ++x)
			{
				for(int y = 0; y < 16; ++y)
				{
					LocalTile	t = new LocalTile(x, y);
					
					float h	= GetCamHeight(t);

					Vector3	v = new Vector3(x*LocalTile.sTileSize, h/2f, y*LocalTile.sTileSize);
					v.x += LocalTile.sTileSize*0.5f;
					v.y += LocalTile.sTileSize*0.5f;

					v += gizmoOrigin;

					Gizmos.DrawWireCube(v, new Vector3(LocalTile.sTileSize, h, LocalTile.sTileSize));
				}
			}
		}

		// landingSpots
		if(MapNavData.debugMode==MapNavData.DebugMode.kShowLandingSpots)
		{
			Gizmos.color = Color.yellow;

			for(int i = 0; i < landingPositionCount; ++i)
			{
				Vector3	p = GetLandingPosition(i, RegionVector.zero) + gizmoOrigin;
				
				Gizmos.DrawSphere(p, 0.25f);
			}
		}

		// nav data
		if(MapNavData.debugMode==MapNavData.DebugMode.kShowNavData)
		{
			int i = 64;
			
			float scl = (LocalTile.sTileSize/4f);

			for(int x = 0; x < i; ++x)
			{
				for(int y = 0; y < i; ++y)
				{
					bool b	= navData.GetBit(x, y);

					Vector3	v = new Vector3(x*scl, 0f, y*scl);
					
					v += gizmoOrigin;

					v.x += scl*0.5f;
					v.z += scl*0.5f;
					
					Gizmos.color = b ? Color.white : Color.black;

					// White marks set cells and black marks clear ones, each half a cell wide and
					// centered in its cell.
					Gizmos.DrawCube(v, new Vector3(scl/2f, -0.2f, scl/2f));
				}
			}
		}
	}
}
