/*
 * Drives the interior screen of the player's apartment: on entry it shows the backdrop and static
 * props for the cheap or fancy tier, reveals the owned appliances, fills the food labels and sets
 * up the current pet, bowls, urn and transport prop. Awake gives every appliance id a lookup
 * entry, a hidden smoke puff and a hidden happiness particle system, and OnEnter, ShowItem, Relax
 * and Pet all index those three dictionaries by the same id. Relax and Pet run from button clicks
 * or from the Online variants, which apply the time cost first and then report the action finished
 * to the network manager. Exit hides the props, backgrounds and appliances that OnEnter turned on,
 * and OnEnter resets pets, bowls, urn and transport props on every visit.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Events;
using Game;
using I2.Loc;
using Items;
using Level;
using Network;
using Players;
using Spine;
using Spine.Unity;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Buildings
{
    /// <summary>
    /// Each appliance's smoke and particles sit beside it under the same parent, so all three share
    /// one local coordinate space and can be moved together.
    /// </summary>
    public class PlayerHousing : Building
    {
        [SerializeField] private Button _relaxButton;
        [SerializeField] private Button _petButton;
        [SerializeField] private GameObject _petButtonHole;
        [SerializeField] private GameObject _shittyBackground;
        [SerializeField] private GameObject _fancyBackground;
        [SerializeField] private List<PlayerApartmentAppliance> _apartmentAppliances;
        [SerializeField] private List<GameObject> _transportItems;
        [SerializeField] private List<GameObject> _shittyStaticItems;
        [SerializeField] private List<GameObject> _fancyStaticItems;
        [SerializeField] private TextMeshProUGUI _foodWeekCountLabel;
        [SerializeField] private TextMeshProUGUI _petFoodWeekCountLabel;
        [SerializeField] private Localize _foodWeekLabel;
        [SerializeField] private Image[] _fancyEasterEggImages;
        [SerializeField] private SkeletonGraphic _easterEggSkeleton;
        [SerializeField] private SkeletonGraphic _easterEggSkeletonEllaza;
        [SerializeField] private SkeletonGraphic _smoke;
        /// <summary>
        /// Keyed by pet type. OnEnter and Pet index it directly with the current pet's type
        /// whenever that type is not None, so every such type needs an entry here.
        /// </summary>
        public Dictionary<PetType, SkeletonGraphic> Pets = new Dictionary<PetType, SkeletonGraphic>();
        /// <summary>
        /// How long ShowItem leaves a smoke puff visible after starting its one-shot animation.
        /// </summary>
        private float _smokeDuration = 0.8333f;
        /// <summary>
        /// Appliances visible on this visit, cleared in OnEnter. Items revealed by ShowItem join
        /// only after their delay, so a relax during the reveal skips them.
        /// </summary>
        private List<PlayerApartmentAppliance> _currentPlayerShownAppliances = new List<PlayerApartmentAppliance>();
        /// <summary>
        /// One happiness particle system per appliance id. Relax and Pet emit through it, and
        /// HideParticlesLate deactivates all of them.
        /// </summary>
        private Dictionary<int, ParticleSystem> _particles = new Dictionary<int, ParticleSystem>();

        public SkeletonGraphic PetUrn;

        public Image BowlWaterEmpty;
        public Image BowlWaterFull;
        public Image BowlFoodEmpty;
        public Image BowlFoodFull;

        /// <summary>
        /// Counts calls to ShowEasterEgg for the fancy tier. It is reset only when that method runs
        /// with show false.
        /// </summary>
        private int _easterEggClickCount;
        /// <summary>
        /// Only clicks that pass the playback check are counted; every fifth one starts the
        /// skeleton animation.
        /// </summary>
        private int _kitchenKnivesClickCount;
        private int _ellazaClickCount;

        public Button RelaxButton => _relaxButton;

        public Button PetButton => _petButton;

        public List<PlayerApartmentAppliance> ApartmentAppliances => _apartmentAppliances;

        public BuildingType Type => _player.CurrentApartment.BuildingType;

        /// <summary>
        /// Maps appliance type id to its scene object. Owned items whose id is missing here are
        /// never shown.
        /// </summary>
        private Dictionary<int, PlayerApartmentAppliance> _allAppliancesDictionary;
        private Dictionary<int, SkeletonGraphic> _smokes;
        /// <summary>
        /// Handle to the pending HideParticlesLate run, kept so a later relax can stop it and
        /// restart the two-second timer.
        /// </summary>
        private Coroutine _hideParticles;
        /// <summary>
        /// Owned pet items, collected before the visibility filters in OnEnter, so Pet also emits
        /// particles for pet items that are hidden on this visit.
        /// </summary>
        private List<ApartmentItem> _petItems = new List<ApartmentItem>();
        /// <summary>
        /// Picked in OnEnter from the pet's id and used by Pet for the one-shot love animation.
        /// </summary>
        private string _petPetAnimationName = "";
        /// <summary>
        /// Picked in OnEnter from the pet's emotion. Pet queues it to loop after the love
        /// animation.
        /// </summary>
        private string _petIdleAnimationName = "";

        /// <summary>
        /// Runs once per instance. For each appliance it records the local position, spawns the
        /// effects, scales the particles by price and hides the appliance until OnEnter decides to
        /// show it.
        /// </summary>
        private void Awake()
        {
            base.Awake();

            _relaxButton.onClick.AddListener(OnRelaxButtonClicked);
            _petButton.onClick.AddListener(OnPetButtonClicked);
            _exitButton.onClick.AddListener(Exit);

            _allAppliancesDictionary =
                new Dictionary<int, PlayerApartmentAppliance>(_apartmentAppliances.Count);
            _smokes = new Dictionary<int, SkeletonGraphic>(_apartmentAppliances.Count);
            foreach (var appliance in _apartmentAppliances)
            {
                var parent = appliance.transform;
                // The effects are parented to the appliance's parent rather than the appliance, so
                // they are not hidden with it and take the same localPosition values in OnEnter.
                var originalParent = parent.parent;
                var position = parent.position;
                // Saved so OnEnter can move the appliance back after an earlier visit placed it at
                // its alternative position.
                appliance.OriginalPosition = parent.localPosition;
                var smoke = Instantiate(_smoke, position, Quaternion.identity, originalParent);
                smoke.gameObject.SetActive(false);
                _smokes[appliance.Type.Id] = smoke;
                var pfx = Instantiate(ParticleManager.Instance.Happiness, position, Quaternion.identity,
                    originalParent);
                // The main module is a handle onto pfx, so the size change below applies to this
                // copy only.
                var main = pfx.main;
                pfx.Stop();

                // Auto seeding is turned off so the seed set next is the one used. Random.Range
                // with ints excludes the upper bound, so the seed is in 0..255.
                pfx.useAutoRandomSeed = false;
                pfx.randomSeed = (uint) Random.Range(0, 256);
                pfx.gameObject.SetActive(false);
                float particleSize;
                // Price tiers scale the prefab's start size: 150 gives 0.5, 350 gives 1 and 800
                // gives 1.5.
                if (appliance.Type.Price <= 200)
                {
                    particleSize = 0.5f;
                }
                else if (appliance.Type.Price <= 500)
                {
                    particleSize = 1f;
                }
                else
                {
                    particleSize = 1.5f;
                }

                main.startSizeMultiplier *= particleSize;

                _particles[appliance.Type.Id] = pfx;

                appliance.gameObject.SetActive(false);
                if (appliance.IsPetItem && appliance.SecondPetItemImage)
                {
                    appliance.SecondPetItemImage.gameObject.SetActive(false);
                }

                // Add throws on a duplicate type id, while the smoke and particle entries above
                // would just be overwritten.
                _allAppliancesDictionary.Add(appliance.Type.Id, appliance);
            }
        }

        /// <summary>
        /// Rebuilds the room for each visit from the player's current apartment, owned appliances,
        /// food storage, pet and transport.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            _currentPlayerShownAppliances.Clear();
            ShowEasterEgg(BuildingType.FancyHousing, false);
            // Any apartment type other than CheapHousing gets the fancy props and background.
            if (_player.CurrentApartment.BuildingType == BuildingType.CheapHousing)
            {
                foreach (var item in _shittyStaticItems)
                {
                    item.SetActive(true);
                }

                _shittyBackground.SetActive(true);
            }
            else
            {
                foreach (var item in _fancyStaticItems)
                {
                    item.SetActive(true);
                }

                _fancyBackground.SetActive(true);
            }

            var currentAppliances = _player.Appliances.GetAll();
            _petItems.Clear();

            // Counts only the items getting the animated reveal, so their delays go 0, 0.2, 0.4
            // seconds and so on.
            int index = 0;
            foreach (var ownedItem in currentAppliances)
            {
                if (_allAppliancesDictionary.ContainsKey(ownedItem.Id))
                {
                    var appliance = _allAppliancesDictionary[ownedItem.Id];
                    if (appliance.IsPetItem)
                    {
                        _petItems.Add(ownedItem);
                    }

                    // HideIfShitty and HideIfFancy skip the item for the matching tier. A pet item
                    // was already recorded above, so its particles still play when petting.
                    if (appliance.HideIfShitty && _player.CurrentApartment.BuildingType == BuildingType.CheapHousing)
                    {
                        continue;
                    }

                    if (appliance.HideIfFancy && _player.CurrentApartment.BuildingType == BuildingType.FancyHousing)
                    {
                        continue;
                    }

                    // If the player also owns the item named as this one's alternative, this one
                    // is skipped or moved with its effects to AlternativePosition. Otherwise all
                    // three go back to the original position, undoing a move from an earlier
                    // visit.
                    if (appliance.AlternativeItem)
                    {
                        if (currentAppliances.Find(target => target.Name == appliance.AlternativeItem.Name))
                        {
                            if (appliance.HiddenIfAlternative)
                            {
                                continue;
                            }

                            appliance.GetComponent<RectTransform>().localPosition = appliance.AlternativePosition;
                            _smokes[appliance.Type.Id].transform.localPosition = appliance.AlternativePosition;
                            _particles[appliance.Type.Id].transform.localPosition = appliance.AlternativePosition;
                        }
                        else
                        {
                            appliance.GetComponent<RectTransform>().localPosition = appliance.OriginalPosition;
                            _smokes[appliance.Type.Id].transform.localPosition = appliance.OriginalPosition;
                            _particles[appliance.Type.Id].transform.localPosition = appliance.OriginalPosition;
                        }
                    }

                    // Items the player has not been shown before appear with a staggered smoke
                    // reveal. Items seen before appear at once.
                    if (!_player.Appliances.HasItemBeenShown(appliance.Type))
                    {
                        StartCoroutine(ShowItem(appliance, 0.2f * index));
                        index++;
                    }
                    else
                    {
                        appliance.gameObject.SetActive(true);
                        if (appliance.IsPetItem && appliance.SecondPetItemImage)
                        {
                            appliance.SecondPetItemImage.gameObject.SetActive(true);
                        }

                        _currentPlayerShownAppliances.Add(appliance);
                        // The smoke stays off for items that appear without the reveal.
                        _smokes[appliance.Type.Id].gameObject.SetActive(false);
                    }
                }
            }

            // Without a fridge the food labels are not touched and keep whatever text they held
            // before.
            if (_player.FoodStorage.HasFridge)
            {
                var foodCount = _player.FoodStorage.GetFoodCount();
                _foodWeekCountLabel.text = foodCount.ToString();
                // The singular term is used only for exactly one. Zero and larger counts use the
                // plural.
                if (foodCount == 1)
                {
                    _foodWeekLabel.SetTerm("k_ui_week");
                }
                else
                {
                    _foodWeekLabel.SetTerm("k_ui_weeks");
                }
            }

            var currentPetType = _player.CurrentPet.Info.Type;
            foreach (KeyValuePair<PetType, SkeletonGraphic> pet in Pets)
            {
                if (currentPetType == pet.Key)
                {
                    var petSpine = pet.Value;
                    petSpine.gameObject.SetActive(true);
                    petSpine.Skeleton.SetSkin(_player.CurrentPet.Info.SkinName);
                    // After the skin changes, the graphic is re-initialised and its slots reset to
                    // setup pose, so the new skin is drawn from a clean pose.
                    petSpine.Initialize(false);
                    petSpine.Skeleton.SetSlotsToSetupPose();
                }
                else
                {
                    pet.Value.gameObject.SetActive(false);
                }
            }

            PetUrn.gameObject.SetActive(_player.CurrentPet.HasKilledPet);

            
            // Bowls appear for a live pet or beside the urn of a dead one. Only the empty images'
            // objects are toggled; the full images are switched by their enabled flag, so a count
            // of 0 shows empty bowls and 3 shows full ones.
            if (currentPetType != PetType.None || _player.CurrentPet.HasKilledPet)
            {
                var petFoodCount = _player.CurrentPet.FoodCount;
                _petFoodWeekCountLabel.text = petFoodCount.ToString();
                
                BowlFoodEmpty.gameObject.SetActive(true);
                BowlWaterEmpty.gameObject.SetActive(true);
                
                BowlFoodEmpty.enabled = petFoodCount == 0;
                BowlFoodFull.enabled = petFoodCount > 0;

                BowlWaterEmpty.enabled = petFoodCount == 0;
                BowlWaterFull.enabled = petFoodCount > 0;
                
            }
            else
            {
                BowlFoodEmpty.gameObject.SetActive(false);
                BowlWaterEmpty.gameObject.SetActive(false);
            }

            // With no live pet the pet button appears only when there is an urn.
            if (currentPetType == PetType.None)
            {
                _petButton.gameObject.SetActive(_player.CurrentPet.HasKilledPet);
                _petButtonHole.gameObject.SetActive(_player.CurrentPet.HasKilledPet);
            }
            else
            {
                _player.CurrentPet.SawOwner = true;
                // The button stays hidden once the pet has already been petted.
                _petButton.gameObject.SetActive(!_player.CurrentPet.WasPet);
                _petButtonHole.gameObject.SetActive(!_player.CurrentPet.WasPet);
                // Pet ids 29 through 32 use the Love_Small animation; all others use Love.
                if (_player.CurrentPet.Info.Id > 28 && _player.CurrentPet.Info.Id < 33)
                {
                    _petPetAnimationName = "Love_Small";
                }
                else
                {
                    _petPetAnimationName = "Love";
                }

                if (_player.CurrentPet.GetCurrentEmotion() == EmotionType.Happy)
                {
                    // Random.Range(0, 2) returns 0 or 1, so each idle variant has an even chance.
                    _petIdleAnimationName = Random.Range(0, 2) == 0 ? "Idle_Happy" : "Idle_Happy2";
                }
                else
                {
                    _petIdleAnimationName = Random.Range(0, 2) == 0 ? "Idle_Sad" : "Idle_Sad2";
                }

                Pets[currentPetType].AnimationState.SetAnimation(0, _petIdleAnimationName, true);
            }

            // All transport props are hidden, then at most one is shown. The list order must be
            // bus, scooter, electric car, and any other transport value shows nothing.
            foreach (var item in _transportItems)
            {
                item.SetActive(false);
            }

            switch (_player.Inventory.CurrentTransport)
            {
                case TransportationType.Bus:
                    _transportItems[0].SetActive(true);
                    break;
                case TransportationType.Scooter:
                    _transportItems[1].SetActive(true);
                    break;
                case TransportationType.ElectricCar:
                    _transportItems[2].SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// During the tutorial the fridge is shown or hidden only when the player does not own one.
        /// The dictionary must contain the refrigerator id or this throws.
        /// </summary>
        public override void ToggleTutorial(bool isEnabling)
        {
            if (!_player.Appliances.HasAppliance(ItemManager.RefrigeratorId))
            {
                _allAppliancesDictionary[ItemManager.RefrigeratorId].gameObject.SetActive(isEnabling);
            }
        }

        /// <summary>
        /// Waits for the stagger delay, shows the appliance and adds it to the visible list. It
        /// waits one fixed update, plays the smoke once, then hides the smoke after _smokeDuration.
        /// </summary>
        private IEnumerator ShowItem(PlayerApartmentAppliance appliance, float delay)
        {
            var smoke = _smokes[appliance.Type.Id];
            yield return new WaitForSeconds(delay);
            appliance.gameObject.SetActive(true);
            _currentPlayerShownAppliances.Add(appliance);

            if (appliance.IsPetItem && appliance.SecondPetItemImage)
            {
                appliance.SecondPetItemImage.gameObject.SetActive(true);
            }

            yield return new WaitForFixedUpdate();
            smoke.gameObject.SetActive(true);
            smoke.AnimationState.SetAnimation(0, "action", false);
            yield return new WaitForSeconds(_smokeDuration);
            smoke.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the props of both tiers and every appliance, whichever were shown, so the next
        /// OnEnter starts from a hidden room.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            foreach (var item in _shittyStaticItems)
            {
                item.SetActive(false);
            }

            foreach (var item in _fancyStaticItems)
            {
                item.SetActive(false);
            }

            foreach (var appliance in _apartmentAppliances)
            {
                appliance.gameObject.SetActive(false);
                if (appliance.IsPetItem && appliance.SecondPetItemImage)
                {
                    appliance.SecondPetItemImage.gameObject.SetActive(false);
                }
            }

            _fancyBackground.SetActive(false);
            _shittyBackground.SetActive(false);
        }

        /// <summary>
        /// Only the fancy tier reacts. With show true the counter rises on each call and the images
        /// fade in only on the call that makes it exactly 5. Later calls return until a show-false
        /// call hides the images and resets the counter.
        /// </summary>
        public void ShowEasterEgg(BuildingType buildingType, bool show)
        {
            if (buildingType == BuildingType.FancyHousing)
            {
                if (++_easterEggClickCount != 5 && show)
                {
                    return;
                }

                foreach (Image image in _fancyEasterEggImages)
                {
                    if (show)
                    {
                        // This runs inside the image loop, so the saved flag and the achievement
                        // check repeat for each image.
                        SaveManager.SetIntOnce("FoundDevDralevik", 1);
                        AchievementManager.Instance.CheckForDeveloperAchievement(_player);
                        image.gameObject.SetActive(true);
                        // Each image starts fully transparent and fades to opaque over one second.
                        image.color = new Color(1f, 1f, 1f, 0f);
                        image.DOColor(new Color(1f, 1f, 1f, 1f), 1f);
                    }
                    else
                    {
                        image.gameObject.SetActive(false);
                        _easterEggClickCount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Shared completion handler for both skeleton eggs: disables the one whose animation
        /// completed and unsubscribes it, so each reveal fires the handler once and an overlapping
        /// one plays on.
        /// </summary>
        private void DisableEasterEggs(TrackEntry trackEntry)
        {
            if (_easterEggSkeletonEllaza.enabled && _easterEggSkeletonEllaza.AnimationState.GetCurrent(0) == trackEntry)
            {
                _easterEggSkeletonEllaza.enabled = false;
                _easterEggSkeletonEllaza.AnimationState.Complete -= DisableEasterEggs;
            }

            if (_easterEggSkeleton.enabled && _easterEggSkeleton.AnimationState.GetCurrent(0) == trackEntry)
            {
                _easterEggSkeleton.enabled = false;
                _easterEggSkeleton.AnimationState.Complete -= DisableEasterEggs;
            }
        }

        /// <summary>
        /// Clicks are ignored, and not counted, while the knives skeleton is enabled and its
        /// current animation has not finished. The fifth, tenth and later counted clicks replay it.
        /// </summary>
        public void OnKitchenKnivesClick()
        {
            if (_easterEggSkeleton.enabled == true && !_easterEggSkeleton.AnimationState.GetCurrent(0).IsComplete)
            {
                return;
            }

            if (++_kitchenKnivesClickCount % 5 == 0)
            {
                _easterEggSkeleton.enabled = true;
                _easterEggSkeleton.freeze = false;
                // Subscribed on each start; DisableEasterEggs removes the subscription when the
                // animation completes.
                _easterEggSkeleton.AnimationState.Complete += DisableEasterEggs;
                SaveManager.SetIntOnce("FoundDevSylano", 1);
                AchievementManager.Instance.CheckForDeveloperAchievement(_player);
            }
        }

        /// <summary>
        /// Works like OnKitchenKnivesClick, with its own skeleton and counter, and also plays a
        /// sound.
        /// </summary>
        public void OnGoldfishClick()
        {
            if (_easterEggSkeletonEllaza.enabled == true && !_easterEggSkeletonEllaza.AnimationState.GetCurrent(0).IsComplete)
            {
                return;
            }

            if (++_ellazaClickCount % 5 == 0)
            {
                _easterEggSkeletonEllaza.enabled = true;
                _easterEggSkeletonEllaza.freeze = false;
                _easterEggSkeletonEllaza.AnimationState.Complete += DisableEasterEggs;
                MasterAudio.PlaySound("dramatic");
                SaveManager.SetIntOnce("FoundDevTorrodor", 1);
                AchievementManager.Instance.CheckForDeveloperAchievement(_player);
            }
        }

        /// <summary>
        /// Activates the particle object, which Awake left inactive, after the delay and emits a
        /// single particle.
        /// </summary>
        private IEnumerator EmitLate(ParticleSystem particles, float delay)
        {
            yield return new WaitForSeconds(delay);
            particles.gameObject.SetActive(true);
            particles.Emit(1);
        }

        private void OnRelaxButtonClicked()
        {
            var gameEvent = EventManager.Instance.PlayerRelaxing();
            Relax(gameEvent.Successful, gameEvent.Type);
        }

        /// <summary>
        /// The button dips to local y 24 over 0.1 seconds and returns to 45, so its resting height
        /// is assumed to be 45.
        /// </summary>
        private void Relax(bool successful, GameEventType eventType)
        {
            _relaxButton.transform.DOLocalMoveY(24f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
            {
                _relaxButton.transform.DOLocalMoveY(45f, 0.1f);
            });

            if (successful)
            {
                // The fancy tier emits two happiness particles at the button and the cheap tier
                // one. Each visible non-pet appliance then emits one of its own.
                var emitCount = _player.CurrentApartment.BuildingType == BuildingType.FancyHousing ? 2 : 1;
                ParticleManager.Instance.EmitParticles(ParticleType.Happiness, emitCount, _relaxButton.transform.position);
                for (int i = 0; i < _currentPlayerShownAppliances.Count; i++)
                {
                    var item = _currentPlayerShownAppliances[i];
                    if (!item.IsPetItem)
                    {
                        // Delays of i thousandths of a second: the fourth item waits 0.003
                        // seconds.
                        StartCoroutine(EmitLate(_particles[item.Type.Id], i * .001f));
                    }
                }

                // Random.Range(1, 6) picks a message suffix from 1 to 5.
                EventManager.Instance.ShowTalkBubbleForPlayer("k_message_player_relax" + Random.Range(1, 6));
                // Restarting the timer means the particles are hidden two seconds after the latest
                // successful relax.
                if (_hideParticles != null)
                {
                    StopCoroutine(_hideParticles);
                }

                _hideParticles = StartCoroutine(HideParticlesLate());
            }
            else
            {
                EventManager.Instance.ShowEmotionForPlayer(EmotionType.Shock);
                EventManager.Instance.ShowTalkBubbleForPlayer(MessageManager.Instance.GetMessage(eventType));
            }
        }

        /// <summary>
        /// Applies the time cost only on success. The visual feedback runs either way, and the
        /// network manager is told the action finished afterwards.
        /// </summary>
        public void RelaxOnline(bool successful, int timeCost, GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerRelaxing(timeCost);
            }

            Relax(successful, eventType);
            NetworkManager.Instance.FinishedAction();
        }

        private void OnPetButtonClicked()
        {
            var gameEvent = EventManager.Instance.PlayerPetting();
            Pet(gameEvent.Successful, gameEvent.Type);
        }

        /// <summary>
        /// On success it plays particles, the pet's love animation followed by its idle loop, and
        /// the urn animation if the urn is visible. It then hides the pet button until the next
        /// visit.
        /// </summary>
        private void Pet(bool successful, GameEventType eventType)
        {
            _petButton.transform.DOLocalMoveY(24f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
            {
                _petButton.transform.DOLocalMoveY(45f, 0.1f);
            });

            if (successful)
            {
                ParticleManager.Instance.EmitParticles(ParticleType.Health, 2, _petButton.transform.position);
                for (int i = 0; i < _petItems.Count; i++)
                {
                    // Each id here came from _allAppliancesDictionary in OnEnter, and _particles
                    // has the same keys, so the lookup succeeds.
                    StartCoroutine(EmitLate(_particles[_petItems[i].Id], i * .001f));
                }

                var currentPet = _player.CurrentPet.Info.Type;
                if (currentPet != PetType.None)
                {
                    Pets[currentPet].AnimationState.SetAnimation(0, _petPetAnimationName, false);
                    Pets[currentPet].AnimationState.AddAnimation(0, _petIdleAnimationName, true, 0f);
                }

                if (PetUrn.gameObject.activeInHierarchy)
                {
                    PetUrn.AnimationState.SetAnimation(0, "Action", false);
                    PetUrn.AnimationState.AddAnimation(0, "Idle", true, 0f);
                }

                _petButton.gameObject.SetActive(false);
                _petButtonHole.gameObject.SetActive(false);
                // Without mouse input, focus moves to the relax button because the pet button has
                // just been hidden.
                if (!Inputs.InputOverlord.MouseEnabled)
                {
                    Inputs.InputOverlord.Instance.SetSelectedGameObject(_relaxButton.gameObject);
                }
            }
            else
            {
                // On a dead-pet failure the urn animation plays whether or not the urn is visible.
                if (eventType == GameEventType.PetIsDead)
                {
                    EventManager.Instance.ShowEmotionForPlayer(EmotionType.Sad);
                    PetUrn.AnimationState.SetAnimation(0, "Action", false);
                    PetUrn.AnimationState.AddAnimation(0, "Idle", true, 0f);
                }

                EventManager.Instance.ShowTalkBubbleForPlayer(MessageManager.Instance.GetMessage(eventType));
            }
        }

        /// <summary>
        /// Mirrors RelaxOnline: time cost only on success, then the feedback, then completion is
        /// reported.
        /// </summary>
        public void PetOnline(bool successful, int timeCost, GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerPetting(timeCost);
            }

            Pet(successful, eventType);
            NetworkManager.Instance.FinishedAction();
        }

        public void OnClickDriftersPoster()
        {
            AchievementManager.Instance.SetAchievement("no_shit_sherlock");
        }

        /// <summary>
        /// After two seconds it deactivates every appliance's particle system, not only the ones
        /// that emitted.
        /// </summary>
        private IEnumerator HideParticlesLate()
        {
            yield return new WaitForSeconds(2f);
            foreach (ParticleSystem item in _particles.Values)
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
