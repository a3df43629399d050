/*
 * A held compass whose needle eases toward a fixed world direction every frame and whose lid
 * swings open when it is picked up. It can also mark a waypoint: Use stores the local player's
 * position, and the marker is moved there and shown only on the next Hold(true). Releasing the
 * compass hides the marker.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class InteractiveObject_COMPASS : InteractiveObject
    {
        private float turnSpeed = 3f;

        [SerializeField]
        private Vector3 trueNorth = Vector3.right;   //If you want the compass to point ne instead of north change to 1,0,1.

        [SerializeField] private Transform _lid;
        [SerializeField] private Transform compassPointer;
        [SerializeField] private Transform _waypoint;

        /// <summary>
        /// Stays at the origin until Use has been called once.
        /// </summary>
        private Vector3 waypointPosition;

        /// <summary>
        /// The lerp closes deltaTime×3 of the remaining angle each frame, about 5% at 60 fps. The
        /// second step then keeps only the local yaw, so the needle stays flat.
        /// </summary>
        private void Update()
        {
            // needle point to north
            compassPointer.rotation = Quaternion.Lerp(compassPointer.rotation, Quaternion.LookRotation(trueNorth.normalized), Time.deltaTime * turnSpeed);
            // this stops it landing behind us
            compassPointer.localRotation = Quaternion.Euler(new Vector3(0, compassPointer.localEulerAngles.y, 0));
        }
        public override void Hold(bool holding)
        {
            DisplayWaypoint(holding);

            base.Hold(holding);

            if (holding && _lid)
            {
                // Cancelling first stops an earlier lid tween that may still be running. Resetting
                // the lid to closed means the 0 to −99 degree swing about local X always starts
                // from the same pose.
                LeanTween.cancel(gameObject);
                _lid.localRotation = Quaternion.identity;
                LeanTween.value(gameObject, AnimateLid, 0, -99, 0.5f).setEase(LeanTweenType.easeInOutQuad);
            }
        }

        private void AnimateLid(float rotation)
        {
            _lid.localRotation = Quaternion.Euler(rotation * new Vector3(1, 0, 0));
        }
        private void DisplayWaypoint(bool display)
        {
            if (!_waypoint)
            {
                return;
            }
            if (display)
            {
                _waypoint.gameObject.SetActive(true);
                _waypoint.position = waypointPosition;
            }
            else
            {
                _waypoint.gameObject.SetActive(false);
            }
        }

        public override void Use(IPlayer player)
        {
            waypointPosition = PlayerRegistry.LocalPlayer.Movement.transform.position;
            base.Use(player);
        }
    }
}
