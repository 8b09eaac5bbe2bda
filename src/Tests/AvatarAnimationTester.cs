/*
 * Two inspector buttons play an emotion animation once on track 0 of the controller's current
 * skeleton and then queue a looping Idle. Start caches each emotion's duration from the male
 * skeleton data. The first method uses those durations as the delay before Idle, and the second
 * passes 0 instead. The current skeleton exists only after the controller's SetAvatarType has run.
 */
using Sirenix.OdinInspector;
using Spines;
using Types;
using UnityEngine;

namespace Tests
{
    public class AvatarAnimationTester : MonoBehaviour
    {
        [SerializeField] private AvatarSkinController _avatarController;

        /// <summary>
        /// Seconds, filled once in Start. Each one is the AddAnimation delay for its emotion in
        /// TriggerAvatarAnimation, and it stays 0 if Start has not run.
        /// </summary>
        private float _animationHappyLength;
        private float _animationSadLength;
        private float _animationAngryLength;
        private float _animationShockLength;
        private float _animationSickLength;
        /// <summary>
        /// Backs the Puking emotion, whose Spine animation name differs from the enum name.
        /// </summary>
        private float _animationPukingLength; // Sick_Puke
        private float _animationConfusedLength;
        private float _animationStressed1Length;
        private float _animationStressed2Length;
        private float _animationStressed3Length;

        void Start()
        {
            // Read once, so a later change of skeleton data is not picked up here.
            _animationHappyLength = _avatarController.GetAnimationLength("Happy");
            _animationSadLength = _avatarController.GetAnimationLength("Sad");
            _animationAngryLength = _avatarController.GetAnimationLength("Angry");
            _animationShockLength = _avatarController.GetAnimationLength("Shock");
            _animationSickLength = _avatarController.GetAnimationLength("Sick");
            _animationPukingLength = _avatarController.GetAnimationLength("Sick_Puke");
            _animationConfusedLength = _avatarController.GetAnimationLength("Confused");
            _animationStressed1Length = _avatarController.GetAnimationLength("Stress_1");
            _animationStressed2Length = _avatarController.GetAnimationLength("Stress_2");
            _animationStressed3Length = _avatarController.GetAnimationLength("Stress_3");
        }

        [Button(ButtonSizes.Large)]
        public void TriggerAvatarAnimation(Types.EmotionType emotionType) 
		{
            // A positive AddAnimation delay counts from the start of the emotion entry, so an
            // emotion of 1.5 seconds gets Idle queued 1.5 seconds after it begins. SetAnimation
            // clears anything already queued on track 0.
            switch (emotionType) {
                case EmotionType.Happy:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Happy", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationHappyLength);
                    break;
                case EmotionType.Sad:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sad", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationSadLength);
                    break;
                case EmotionType.Angry:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Angry", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationAngryLength);
                    break;
                case EmotionType.Shock:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Shock", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationShockLength);
                    break;
                // The Puking and Sick cases map to separate animations, "Sick_Puke" and "Sick".
                case EmotionType.Puking:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sick_Puke", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationPukingLength);
                    break;
                case EmotionType.Sick:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sick", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationSickLength);
                    break;
                case EmotionType.Confused:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Confused", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationConfusedLength);
                    break;
                case EmotionType.Stress1:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_1", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationStressed1Length);
                    break;
                case EmotionType.Stress2:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_2", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationStressed2Length);
                    break;
                case EmotionType.Stress3:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_3", false);
                    _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, _animationStressed3Length);
                    break;
                default:
                    // Any emotion not listed throws, and nothing is queued.
                    throw new System.ArgumentOutOfRangeException(nameof(emotionType), emotionType, null);
            }
        }

        [Button(ButtonSizes.Large)]
        public void TriggerAvatarAnimationNew(EmotionType emotionType)
		{
			// Emotions without a case play nothing new, but Idle is still queued after whatever
			// track 0 holds.
			switch (emotionType) {
                case EmotionType.Happy:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Happy", false);
					break;
				case EmotionType.Sad:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sad", false);
					break;
				case EmotionType.Angry:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Angry", false);
					break;
                case EmotionType.Shock:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Shock", false);
					break;
				case EmotionType.Puking:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sick_Puke", false);
					break;
				case EmotionType.Sick:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sick", false);
					break;
				case EmotionType.Confused:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Confused", false);
					break;
				case EmotionType.Stress1:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_1", false);
					break;
				case EmotionType.Stress2:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_2", false);
					break;
				case EmotionType.Stress3:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_3", false);
					break;
			}
			// With a delay of 0, Spine works out the start of Idle from the previous entry's own
			// duration, less any mix time, so no cached lengths are needed.
			_avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, 0);
		}
    }

}
