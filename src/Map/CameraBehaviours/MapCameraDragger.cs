/*
 * Pans a camera rig by dragging one finger over a world plane, then lets it glide after release.
 * Each drag event casts the finger's current and previous screen positions onto SurfacePlane,
 * stores the world difference as a timed snapshot and sets a target position that Update applies.
 * When the finger lifts, the recent snapshots are summed into a velocity that is spent and damped
 * each frame. A new press or StopMovement ends both dragging and gliding.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Map.CameraBehaviours
{
    public class MapCameraDragger : MonoBehaviour
    {
        public Camera DraggedCamera;
        public Transform MovingTransform;

        public Plane SurfacePlane = new Plane( Vector3.up, 0.0f );

        public float ReleaseSpeedDampeningPerSecond = 2.0f;
        public float ReleaseSpeed = 0.25f;
        /// <summary>
        /// Compared against the squared magnitude, so gliding stops once speed drops to about 1.22,
        /// the square root of 1.5.
        /// </summary>
        public float ReleaseStopVelocity = 1.5f;
        private float maxVelocity = 280f;
        private float SnapShotLifetime = 0.1f;		// hotfix 37032 turn down snapshot lifetime. Occassional very small swipes cause very fast cam motion.
                                               

        private InputFinger DraggingFinger { get; set; }
        private Vector3 NewCameraPosition { get; set; }
        private Vector3 ReleaseVelocity { get; set; }

        private bool IsDragging
        {
            get { return ( DraggingFinger != null ); }
        }

        private Queue<MovementSnapshot> MovementSnapshots = new Queue<MovementSnapshot>( );

        public void SetSurfacePlane( Plane newPlane )
        {
            this.SurfacePlane = newPlane;
        }

        public void StopMovement( )
        {
            this.ReleaseVelocity = Vector3.zero;
            this.DraggingFinger = null;
        }

        private void OnEnable( )
        {
            TouchManager.OnFingerDrag += OnFingerDragged;
            TouchManager.OnFingerDown += OnFingerDown;
        }

        private void OnDisable( )
        {
            StopMovement();

            TouchManager.OnFingerDown -= OnFingerDown;
            TouchManager.OnFingerDrag -= OnFingerDragged;
        }

        private void OnFingerDown( InputFinger finger )
        {
            // Any press halts a glide, so touching a moving map stops it.
            StopMovement();
        }

        /// <summary>
        /// Sums and empties the queue, e.g. (0.3,0,0) and (0.5,0,0.1) give (0.8,0,0.1); an empty
        /// queue gives zero. No age check happens here.
        /// </summary>
        private Vector3 ProcessSwipeVector( )
        {
            int count = MovementSnapshots.Count;

            if ( count > 0 ) {
                Vector3 accumulator = Vector3.zero;

                while ( MovementSnapshots.Count > 0 ) {
                    accumulator += MovementSnapshots.Dequeue().MovementVector;
                }

                return accumulator;
            }

            return Vector3.zero;
        }

        private void OnFingerDragged( InputFinger finger )
        {
            // if a touchID is not yet set, we need to make sure this is a valid 'drag'
            if ( !IsDragging ) {
                // The first qualifying drag only arms the drag and resets snapshots and velocity;
                // movement starts with this finger's next event.
                if ( ShouldProcessInput() && !finger.StartedOverGui ) {
                    MovementSnapshots.Clear();
                    ReleaseVelocity = Vector3.zero;
                    NewCameraPosition = MovingTransform.position;
                    DraggingFinger = finger;
                }
            } else {
                if ( finger == DraggingFinger ) {
                    Vector3 hitPosition;
                    Vector3 lastPosition;

                    if ( GetSurfaceWorldPosition( finger.ScreenPosition, out hitPosition ) &&
                         GetSurfaceWorldPosition( finger.LastScreenPosition, out lastPosition ) ) {
                        // How far the ground under the finger moved; the camera moves the opposite
                        // way so the ground appears to follow the finger.
                        Vector3 lastFrameMovement = hitPosition - lastPosition;
                        NewCameraPosition = MovingTransform.position - lastFrameMovement;

                        // Culling before enqueueing drops stale entries, e.g. times 1.00, 1.05 and
                        // 1.12 at now 1.16 lose the first two, then 1.16 is added.
                        CullOldSnapshots();
                        MovementSnapshots.Enqueue( new MovementSnapshot( Time.realtimeSinceStartup, lastFrameMovement ) );
                    }
                }
            }
        }

        /// <summary>
        /// Recursion stops at one entry, so the newest surviving snapshot is kept however old it
        /// is.
        /// </summary>
        private void CullOldSnapshots( )
        {
            if ( MovementSnapshots.Count > 1 ) {
                float timeDifference = Time.realtimeSinceStartup - MovementSnapshots.Peek().MovementTime;

                if ( timeDifference > SnapShotLifetime ) {
                    MovementSnapshots.Dequeue();
                    CullOldSnapshots();
                }
            }
        }

        private void Update( )
        {
            if ( IsDragging ) {
                // The summed swipe is scaled and clamped, e.g. a sum of (4,0,0) gives (1,0,0),
                // whose squared magnitude 1 is under ReleaseStopVelocity, so no glide follows.
                if ( DraggingFinger.Up ) {
                    DraggingFinger = null;

                    Vector3 swipeVector = ProcessSwipeVector();
                    ReleaseVelocity = Vector3.ClampMagnitude( swipeVector * ReleaseSpeed, maxVelocity );

                    MoveTransformWithVelocity();
                } else {
                    // Rewriting the stored target each frame holds the camera still on frames
                    // without a drag event.
                    MovingTransform.position = NewCameraPosition;
                }
            } else {
                MoveTransformWithVelocity();
            }
        }

        private void MoveTransformWithVelocity( )
        {
            if ( ReleaseVelocity.sqrMagnitude > ReleaseStopVelocity ) {
                float deltaTime = Time.smoothDeltaTime;

                MovingTransform.position = MovingTransform.position - ( ReleaseVelocity * deltaTime );
                ReleaseVelocity -= ReleaseVelocity * ReleaseSpeedDampeningPerSecond * deltaTime;
            }
        }

        private bool GetSurfaceWorldPosition( Vector2 screenPosition, out Vector3 worldPosition )
        {
            // Pixels become 0–1 viewport coordinates, e.g. (540, 960) on a 1080×1920 screen is
            // (0.5, 0.5).
            Vector2 screenViewport = screenPosition;
            screenViewport.x /= Screen.width;
            screenViewport.y /= Screen.height;

            float rayDistance = 0.0f;
            Ray cameraRay = DraggedCamera.ViewportPointToRay( screenViewport );

            // Raycast fails when the ray is parallel to the plane or meets it behind the camera;
            // the caller then skips that event's movement.
            if ( ( SurfacePlane.Raycast( cameraRay, out rayDistance ) ) ) {
                worldPosition = cameraRay.GetPoint( rayDistance );
                return true;
            }

            worldPosition = Vector3.zero;
            return false;
        }

        private bool ShouldProcessInput( )
        {
            // we need to ignore multifinger input since it is used for zooming.
            if ( TouchManager.DragDelta.magnitude <= 0.25f 
                 || TouchManager.GuiInUse || TouchManager.Fingers.Count > 1 ||
                 ( UIMgr.Instance.isCoveringWorld && UIMgr.Instance.IsWorldBlocked() ) ) {
                return false;
            }

            return true;
        }


        private struct MovementSnapshot
        {
            public float MovementTime;
            public Vector3 MovementVector;

            public MovementSnapshot( float movementTime, Vector3 movementVector )
            {
                this.MovementTime = movementTime;
                this.MovementVector = movementVector;
            }
        }
    }
}
