/*
 * Switches a map avatar between being on foot and riding a vehicle drawn by a Spine skeleton.
 * SetupForMovementType acts only when the type changes: None hides the vehicle and puts the avatar
 * back at its rest place, and any other type raises the avatar to riding height, shows the vehicle
 * and picks its skin, falling back to the bus skin. Heading and animation calls do nothing while
 * the type is None.
 */
using Game;
using Maps;
using Spine.Unity;
using Types;
using UnityEngine;

namespace Maps
{
    public class MapAvatar : MonoBehaviour
    {
        private const string BusSkin = "Bus";
        private const string ScooterSkin = "Scooter";
        private const string ElectricSkin = "Tesla";
        /// <summary>
        /// Local offset that raises the avatar onto the vehicle while riding.
        /// </summary>
        private readonly Vector3 _ridingPos = new Vector3(0,1.042f,0);
        /// <summary>
        /// Used when the heading's x is zero or more, so moving right or straight up or down
        /// mirrors the vehicle along x.
        /// </summary>
        private readonly Vector3 _rightFlip = new Vector3(-1, 1, 1);
        
        public AvatarType AvatarType;
        public Transform Avatar;
        public SkeletonAnimation SkeletonAnimation;

        /// <summary>
        /// Compared in SetupForMovementType so that a repeat call with the same type does nothing.
        /// </summary>
        private TransportationType _transportationType;

        private void Start()
        {
            SkeletonAnimation.gameObject.SetActive(false);
        }

        public void SetTransportHeading(Vector3 heading)
        {
            if(_transportationType == TransportationType.None) return;
            
            SkeletonAnimation.transform.localScale = heading.x >= 0 ? _rightFlip : Vector3.one;
        }

        public void SetAnimation(bool isMoving)
        {
            if(_transportationType == TransportationType.None) return;
            
            if (isMoving)
            {
                SkeletonAnimation.AnimationState.SetAnimation(0, "Driving", true);
            }
            else
            {
                SkeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);
            }
        }

        public void SetupForMovementType(TransportationType type)
        {
            if(_transportationType == type) return;
            _transportationType = type;
            
            if (type == TransportationType.None)
            {
                // Walking puts the avatar back at its rest place on the marker, undoing the
                // riding raise.
                Avatar.localPosition = Vector3.zero;
                SkeletonAnimation.gameObject.SetActive(false);
            }
            else
            {
                Avatar.localPosition = _ridingPos;
                SkeletonAnimation.gameObject.SetActive(true);
                switch (type)
                {
                    case TransportationType.Bus:
                        SkeletonAnimation.Skeleton.SetSkin(BusSkin);
                        break;
                    case TransportationType.Scooter:
                        SkeletonAnimation.Skeleton.SetSkin(ScooterSkin);
                        break;
                    case TransportationType.ElectricCar:
                        SkeletonAnimation.Skeleton.SetSkin(ElectricSkin);
                        break;
                    default:
                        SkeletonAnimation.Skeleton.SetSkin(BusSkin);
                        break;
                }
                // Puts bones and slots back to the setup pose so the new skin's attachments
                // appear.
                SkeletonAnimation.Skeleton.SetToSetupPose();
            }
        }
    }
}
