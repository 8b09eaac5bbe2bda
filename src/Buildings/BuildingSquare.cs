/*
 * Represents one selectable building on the board: its type, localization key, exit map node and
 * up/down/left/right neighbour links, plus control of its Spine skeleton. Track 0 carries the base
 * loop (Idle, Over or Action), track 1 the hover state and track 2 the door, so hover and door
 * animations play on top of the base loop.
 */
using UnityEngine;

using Types;
using DG.Tweening;
using Maps;
using Spine;
using Spine.Unity;

namespace Buildings
{
    public class BuildingSquare : MonoBehaviour
    {
        /// <summary>
        /// Hover pulse target, 5% larger in x and y. SetHover scales up over 0.15 s and back over
        /// 0.15 s, 0.3 s in all.
        /// </summary>
        private static readonly Vector3 ScaledSize = new Vector3(1.05f, 1.05f, 1f);

        private static readonly int GrayScaleAmount = Shader.PropertyToID("_GrayscaleAmount");

        [SerializeField] private BuildingType _buildingType;
        public BuildingType Type => _buildingType;

        [SerializeField] private string _name_key;

        [SerializeField] private MapNode _exit;
        public MapNode Exit => _exit;

        public BuildingSquare _nextBuildingUp;
        public BuildingSquare NextBuildingUp => _nextBuildingUp;

        public BuildingSquare _nextBuildingDown;
        public BuildingSquare NextBuildingDown => _nextBuildingDown;

        public BuildingSquare _nextBuildingLeft;
        public BuildingSquare NextBuildingLeft => _nextBuildingLeft;

        public BuildingSquare _nextBuildingRight;
        public BuildingSquare NextBuildingRight => _nextBuildingRight;

        public string NameKey => _name_key;

        [SerializeField] private bool _hasOverAnimation;

        public GameObject BadCloudPosition;
        public SkeletonAnimation PlagueCloud;
        public bool IsPlagued;

        private SkeletonAnimation _skeletonAnimation;
        private float _actionAnimationLength;

        #region Initialization

        private void Awake()
        {
            _skeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        private void Start()
        {
            _skeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);
            _skeletonAnimation.AnimationState.SetAnimation(1, "Hover Off", false);

            Spine.Animation actionAnimation = _skeletonAnimation.Skeleton.Data.FindAnimation("Action");
            // Zero when the skeleton has no Action animation, which lets SetAction skip it.
            _actionAnimationLength = actionAnimation?.Duration ?? 0f;

            SetGrayScale(false);
        }

        #endregion Initialization
        
        #region Animations

        public void SetGrayScale (bool isGray)
        {
            // This material belongs to the shared atlas asset, not to a per-renderer instance, so
            // the change grays every skeleton drawn with that atlas.
            _skeletonAnimation.skeletonDataAsset.atlasAssets[0].PrimaryMaterial.SetFloat(GrayScaleAmount, isGray ? 1f : 0f);
        }

        public void SetHover()
        {
            // Only squares flagged with an over animation swap their base loop; every square gets
            // the scale pulse and the hover and door animations.
            if (_hasOverAnimation)
                _skeletonAnimation.AnimationState.SetAnimation(0, "Over", true);
            
            transform
                .DOScale(ScaledSize, 0.15f)
                .OnComplete(() => transform.DOScale(Vector3.one, 0.15f));

            _skeletonAnimation.AnimationState.SetAnimation(1, "Hover On", false);
            _skeletonAnimation.AnimationState.SetAnimation(2, "Door Open", false);
        }

        public void SetIdle()
        {
            if (_hasOverAnimation)
                _skeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);
            
            _skeletonAnimation.AnimationState.SetAnimation(1, "Hover Off", false);
            _skeletonAnimation.AnimationState.SetAnimation(2, "Door Close", false);
        }

        public void SetAction()
        {
            if (_actionAnimationLength > 0f)
                _skeletonAnimation.AnimationState.SetAnimation(0, "Action", false);
            
            // Idle is queued to start after Action's duration: with a 1.2 s Action, Idle begins
            // 1.2 s later. With no Action the delay is 0.
            _skeletonAnimation.AnimationState.AddAnimation(0, "Idle", true, _actionAnimationLength);
        }

        #endregion Animations
    }
}
