/*
 * Tilts and scales an object to follow the map camera's zoom. On each late update it reads the
 * camera's zoom fraction and lerps the local X rotation from xMax to xMin and the uniform scale
 * from scaleMax to scaleMin. It is polled through FastPollableManager only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LookAtCamera : MonoBehaviour, FastPollableManager.IPollableLateUpdate{
    [Header("Rotation Properties")]
    public float xMax = 90.0f;
    public float xMin;

    [Header("Scale Properties")]
    public float scaleMax = 1.6f;
    public float scaleMin = 1.0f;

    private Vector3 rot = Vector3.zero;
    private Vector3 scaleMaxVector;
    private Vector3 scaleMinVector;
    private Transform _transform;
    private LinkedListNode<FastPollableManager.IPollableLateUpdate> listNode;

    void Awake()
    {
        // One node is created here and reused, so the same instance is registered on every enable
        // and removed on every disable.
        listNode = new LinkedListNode<FastPollableManager.IPollableLateUpdate>(this);
        _transform = transform;
    }

    void OnEnable()
    {
        FastPollableManager.Register(listNode);
    }

    void OnDisable()
    {
        FastPollableManager.Unregister(listNode);
    }

	// Use this for initialization
	void Start () {
	    rot = _transform.localRotation.eulerAngles;
        scaleMaxVector = new Vector3(scaleMax, scaleMax, scaleMax);
        scaleMinVector = new Vector3(scaleMin, scaleMin, scaleMin);
	}

    public void OnLateUpdate()
    {
        // With the defaults and a zoom fraction of 0.5, X becomes 45 degrees and scale 1.3; both
        // Lerp calls clamp the fraction to 0..1.
        float lerpValue = MapCamera.Instance.percentZoom;
        rot.x = Mathf.Lerp(xMax, xMin, lerpValue);
        _transform.localRotation = Quaternion.Euler(rot);


        _transform.localScale = Vector3.Lerp(scaleMaxVector, scaleMinVector, lerpValue);
    }
    
}
