/*
 * A Camera that serves only as a data source for LayeredCamMgr. Awake turns off its own rendering,
 * and it registers with the manager while enabled. The manager reads its pose, field of view and
 * orthographic size through Extract after this shot's own modifiers have run in priority order.
 * weight sets how strongly it blends within its layer, and RampWeight tweens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

[RequireComponent(typeof(Camera))]
public class LayeredCamShot : MonoBehaviour
{
	[Tooltip("The layer this camera shot is on")]
	public int camLayer;
	[Tooltip("Current weight of the shot (how much it is blended into the final camera)")]
	public float weight;

	private Camera				_cam;
	public Camera				cam
	{
		get
		{
			if (_cam == null)
				_cam = GetComponent<Camera>();
			return _cam;
		}
	}
	
	private List<LayeredCamShotModifier> modifiers = new List<LayeredCamShotModifier>();

	public void AddModifier(LayeredCamShotModifier modifier)
	{
		modifiers.Add(modifier);
		modifiers.Sort((x, y) => x.GetPriority().CompareTo(y.GetPriority()));
	}

	public void RemoveModifier(LayeredCamShotModifier modifier)
	{
		modifiers.Remove(modifier);
	}
	// Use this for initialization
	void Awake()
	{
		cam.enabled				= false;
	}

	void OnEnable()
	{
		if(LayeredCamMgr.Instance)
			LayeredCamMgr.Instance.AddShot(this);
		else
			StartCoroutine(Register());
	}

	public void Extract(ref LayeredCamMgr.CamData data)
	{
		data.pos				= transform.position;
		data.rot				= transform.rotation;
		data.FOV				= _cam.fieldOfView;
		data.orthoSize			= _cam.orthographicSize;

		for (int i = 0; i < modifiers.Count; i++)
			modifiers[i].Modify(ref data);
	}

	void OnDisable()
	{
		if (LayeredCamMgr.Instance)
			LayeredCamMgr.Instance.RemoveShot(this);
	}

	/// <summary>
	/// Waits one frame at a time until the manager's Awake sets Instance, covering shots enabled
	/// first.
	/// </summary>
	IEnumerator Register()
	{
		while (LayeredCamMgr.Instance == null)
			yield return new WaitForEndOfFrame();
		LayeredCamMgr.Instance.AddShot(this);
	}
	
	public void RampWeight(float time, float weight, Ease ease = Ease.InOutCubic)
	{
		// Kills earlier tweens targeting this shot, so two ramps never fight over weight.
		DOTween.Kill(this);
		DOTween.To(() => this.weight, x => this.weight = x, weight, time).SetEase(ease)
			.SetTarget(this);
	}
}
