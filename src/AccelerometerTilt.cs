using UnityEngine;

/// <summary>
/// Moves this RectTransform sideways from the gyro attitude, held within xTiltClamp.
/// </summary>
public class AccelerometerTilt : MonoBehaviour {
    private RectTransform myTrans;

    public Vector2 xTiltClamp;
    public float rate = 0f;

    private void Start()
    {
        myTrans = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        // The gyro runs only while this component is enabled.
        Input.gyro.enabled = true;
    }

    private void OnDisable()
    {
        Input.gyro.enabled = false;
    }

    private void Update () 
    {
        if (myTrans == null) {
            return;
        }

        Vector3 eulerAngles = Input.gyro.attitude.eulerAngles;
        
        // Adds an offset every frame from the signed x angle, so the position drifts until the
        // clamp holds it; rate 0 leaves it still.
        float x = Mathf.DeltaAngle(0f, eulerAngles.x) * Time.smoothDeltaTime * rate;

        Vector3 pos = myTrans.localPosition;
        pos.x = Mathf.Clamp(pos.x + x, xTiltClamp.x, xTiltClamp.y);
        myTrans.localPosition = pos;
    }
}
