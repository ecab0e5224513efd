using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame, combines all LayeredCamShots into one camera. Shots are grouped by camLayer, and
/// each layer blends over the ones below it by its total weight.
/// </summary>
public class LayeredCamMgr : MonoBehaviour
{
	public static LayeredCamMgr	Instance	{ get; private set; }

	public Camera	TargetCamera;

	[System.Serializable]
	public struct CamData
	{
		public Vector3 pos;
		public Quaternion rot;
		public float FOV;
		public float orthoSize;

		public void Apply(Camera cam)
		{
			// Floors keep FOV and orthographic size above zero even when blends drive them to
			// zero.
			cam.fieldOfView				= Mathf.Max(0.1f, FOV);
			cam.transform.position		= pos;
			cam.transform.rotation		= rot;
			cam.orthographicSize		= Mathf.Max(0.01f, orthoSize);
		}

		/// <summary>
		/// Moves this data toward data; weight is clamped to 0..1.
		/// </summary>
		public void Interp(CamData data, float weight)
		{
			weight		= Mathf.Clamp01(weight);
			FOV			= Mathf.Lerp(FOV, data.FOV, weight);
			pos			= Vector3.Lerp(pos, data.pos, weight);
			rot			= Quaternion.Lerp(rot, data.rot, weight);
			orthoSize	=  Mathf.Lerp(orthoSize, data.orthoSize, weight);
		}
	}
	void Awake()
	{
		Instance		= this;
	}

	[System.Serializable]
	class Layer
	{
		public float			totalWeight		= 0;
		public List<LayeredCamShot>	cameras			= new List<LayeredCamShot>();
		public List<LayeredCamShot>	activeCams		= new List<LayeredCamShot>();
		public CamData			blendedData		= new CamData();
	}

	private List<Layer>						layers			= new List<Layer>();
	private List<LayeredCamShotModifier>	modifiers		= new List<LayeredCamShotModifier>();

	private CamData							scratchData		= new CamData();
	
	
	public void AddShot(LayeredCamShot s)
	{
		// Grows the list so camLayer is a valid index. For example, camLayer 3 with one layer adds
		// three empty layers.
		while (layers.Count <= s.camLayer)
			layers.Add(new Layer());

		layers[s.camLayer].cameras.Add(s);
	}

	public void RemoveShot(LayeredCamShot s)
	{
		for (int i = 0; i < layers.Count; i++)
			layers[i].cameras.Remove(s);
	}

	public void AddModifier(LayeredCamShotModifier modifier)
	{
		modifiers.Add(modifier);
		// Kept in ascending priority order, so lower values modify the final data first.
		modifiers.Sort((x, y) => x.GetPriority().CompareTo(y.GetPriority()));
	}

	public void RemoveModifier(LayeredCamShotModifier modifier)
	{
		modifiers.Remove(modifier);
	}

	/// <summary>
	/// Runs in LateUpdate so shots moved during Update are read at their final positions.
	/// </summary>
	void LateUpdate()
	{
		Camera		c		= TargetCamera;
		if (c == null)
		{
			c = Camera.main;

			if (c == null)
			{
				Debug.Log("Camera Manager cannot find Camera.main");
				return;
			}
		}
		LayeredCamShot s = null;

		// compute totalWeights for each layer, and while we're at it make sure the cameras are all
		// on the proper layers and gather the active cams for each layer
		for (int layer = 0; layer < layers.Count; layer++)
		{
			Layer		l		= layers[layer];
			l.totalWeight		= 0;
			l.activeCams.Clear();
			for (int cam = 0; cam < l.cameras.Count; cam++)
			{
				s = l.cameras[cam];

				// if camera changed layers, remove and assign it to proper layer
				if (s.camLayer != layer)
				{
					l.cameras.Remove(s);
					AddShot(s);
					continue;
				}

				if (s.weight <= 0f)
					continue;

				s = l.cameras[cam];
				l.totalWeight	+= s.weight;
				l.activeCams.Add(s);
			}
		}

		// blend the cameras in each layer
		for (int layer = 0; layer < layers.Count; layer++)
		{
			Layer	l = layers[layer];

			if (l.activeCams.Count > 0)
			{
				l.activeCams[0].Extract(ref l.blendedData);
				float runningWeight = l.activeCams[0].weight;

				for (int wt = 1; wt < l.activeCams.Count; wt++)
				{
					s = l.activeCams[wt];
					s.Extract(ref scratchData);
					runningWeight += s.weight;

					// Blends in order, each shot by its share of the running total so far. Two shots of
					// weight 1 give a running total of 2, and the second lerps 0.5: an even mix.
					l.blendedData.Interp(scratchData, s.weight / runningWeight);
				}
			}
		}

		// now blend the layers with eachother, based on the total weight of the layer

		for (int layer = 0; layer < layers.Count; layer++)
		{
			Layer		l		= layers[layer];
			// Layer 0 is always the full base. A higher layer with total weight 0.5 pulls the
			// result halfway toward itself, and weights above 1 count as 1.
			float		amt		= Mathf.Clamp01(l.totalWeight);
			if (layer == 0)
				scratchData				= l.blendedData;
			else if(amt > 0)
				scratchData.Interp(l.blendedData, amt);
		}

		// now fire the modifiers so last minute tweaks to the data can affect the final
		for (int i = 0; i < modifiers.Count; i++)
			modifiers[i].Modify(ref scratchData);
		
		scratchData.Apply(c);
	}
}
