/*
 * Keeps a map icon pitched toward the camera, and scales and offsets it by camera zoom, through a
 * late-update poll list instead of Unity's own LateUpdate. Awake builds the list node and captures
 * the starting rotation. OnEnable and OnDisable add and remove that node from FastPollableManager,
 * and Start caches the camera transform. Each late update does nothing while the renderer is off
 * screen or the UI covers the world.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Map.Nodes
{
    public class IconOrientationController : MonoBehaviour, FastPollableManager.IPollableLateUpdate
    {
        [Header("Renderer")]
        [Validation.Required("IconOrientationController without Renderable assigned")]
        public Renderer rend;

        [Header("Scale Settings")]
        public float scaleMax = 1.0f;
        public float scaleMin = 0.5f;
        
        [Header("Transform Settings")]
        public Vector3 localMinPosition = Vector3.zero;
        public Vector3 localMaxPosition = Vector3.zero;

        /// <summary>
        /// Euler angles captured in Awake; only x is overwritten each frame, so the authored y and
        /// z stay fixed.
        /// </summary>
        private Vector3 rot;
        private Transform _transform;
        private Transform _mapTransform;
        private LinkedListNode<FastPollableManager.IPollableLateUpdate> LateUpdateNode;

        void Awake()
        {
            // Made once and reused for every register and unregister.
            LateUpdateNode = new LinkedListNode<FastPollableManager.IPollableLateUpdate>( this );
            _transform = transform;
            rot = _transform.localRotation.eulerAngles;
        }
        
        void Start()
        {
            _mapTransform = MapCamera.Instance.transform;
        }
        
        void OnEnable()
        {
            FastPollableManager.Register( LateUpdateNode );
        }
        
        void OnDisable()
        {
            FastPollableManager.Unregister( LateUpdateNode );
        }

        public void OnLateUpdate()
        {
            if( !rend.isVisible )
                return;

            // Zoom fraction used as the lerp factor. With the defaults 0.5 and 1.0, a zoom of 0.5
            // gives scale 0.75, and Lerp clamps values outside 0 to 1.
            float ratio = MapCamera.Instance.percentZoom;

            if (!UIMgr.Instance.isCoveringWorld)
            {
                // Pitch comes from the camera-to-icon direction, so the icon leans toward the
                // camera.
                rot.x =  Quaternion.LookRotation(_transform.position - _mapTransform.position).eulerAngles.x;
                Quaternion quaternion = Quaternion.Euler(rot);
                _transform.localRotation = quaternion;

                var scale = Mathf.Lerp(scaleMin, scaleMax, ratio);
                _transform.localScale = new UnityEngine.Vector3(scale, scale, scale);
                _transform.localPosition = Vector3.Lerp(localMinPosition, localMaxPosition, ratio);
            }
        }
    }
}
