/*
 * Flies the camera from the startCamera pose to the targetCamera pose and then switches on the
 * abacus hands. Init starts the flight once, and only outside AR. Update moves the camera at one
 * unit per second. Within 2.5 units it starts turning, and the turn rate grows every frame, so the
 * rotation speeds up. When the rotation exactly equals the target, state 1 turns the hands on.
 * After that, waitAnimation clears once the left hand's parent reaches its local origin.
 */
using UnityEngine;
namespace AR.Utils
{
    public class CameraMover : MonoBehaviour
    {
        private bool moveCameraToTarget;
        public Transform startCamera;
        public AbacusAnimator abacusAnimator;
        private bool waitAnimation;
        private int animState;
        public Transform targetCamera;
        private float rotationSpeed;


        public void Init(bool isAr)
        {
            // Repeated calls, or AR mode, leave the flight state unchanged.
            if (!moveCameraToTarget && !isAr)
            {
                waitAnimation = true;
                moveCameraToTarget = true;
            }
        }

        private void Update()
        {
            if (moveCameraToTarget)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetCamera.position, Time.deltaTime);
                switch (animState)
                {
                    case 0 when Vector3.Distance(transform.position, targetCamera.position) < 2.5:
                        rotationSpeed += Time.deltaTime;
                        transform.rotation =
                            Quaternion.RotateTowards(transform.rotation, targetCamera.rotation, rotationSpeed);
                        if (transform.rotation == targetCamera.rotation)
                        {
                            animState = 1;
                            abacusAnimator.SetHandsActive(true);
                            abacusAnimator.hands.Activate();
                        }

                        break;

                    case 1:
                        if (waitAnimation &&
                            abacusAnimator.hands.leftHand.transform.parent.localPosition == Vector3.zero)
                            waitAnimation = false;

                        break;
                }
            }
        }

        private void Start()
        {
            transform.position = startCamera.position;
            transform.rotation = startCamera.rotation;
        }
    }
}
