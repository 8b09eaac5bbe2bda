/*
 * Base for building menus. Awake finds the scene's LevelManager through the object tagged "Level"
 * and takes its BuildingManager. Start marks the menu initialized and runs OnEnter; OpenBuilding
 * activates the menu, sets the player and runs OnEnter only once Start has run, so OnEnter runs
 * once when a menu is first opened. Exit and SwitchBuilding deactivate the menu, and
 * ShowTalkBubble shows messages that close on a timer.
 */
using System.Collections;
using System.Linq;
using Events;
using Game;
using I2.Loc;
using Inputs;
using Level;
using Network;
using Players;
using Sirenix.OdinInspector;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    public abstract class Building : SerializedMonoBehaviour
    {
        public abstract void ToggleTutorial(bool isEnabling); 
        
        [SerializeField] private Types.BuildingType _type = default;
        /// <summary>
        /// Reads _player, so it is valid only after OpenBuilding. Housing resolves to the player's
        /// apartment type; RentableApartment resolves to the other housing kind, Fancy for a Cheap
        /// tenant and Cheap otherwise.
        /// </summary>
        public Types.BuildingType Type
        {
            get
            {
                switch (_type)
                {
                    case Types.BuildingType.Housing:
                        return _player.CurrentApartment.BuildingType;
                    case Types.BuildingType.RentableApartment:
                        return _player.CurrentApartment.BuildingType == Types.BuildingType.CheapHousing ? Types.BuildingType.FancyHousing : Types.BuildingType.CheapHousing;
                    default:
                        return _type;
                }
            }
        }
        [SerializeField] protected Button _exitButton = default;
        [SerializeField] protected GameObject _firstSelectedObject = default;
        [SerializeField] protected GameObject _talkBubble = default;
        
        /// <summary>
        /// Set by OpenBuilding; most members depend on it.
        /// </summary>
        protected Player _player;
        protected BuildingManager BuildingManager;

        /// <summary>
        /// Stops OpenBuilding from running OnEnter before Start, which runs OnEnter itself.
        /// </summary>
        private bool _isInitialized;
        private Localize _talkBubbleText;
        /// <summary>
        /// Kept so that a new bubble can cancel the pending close of an earlier one.
        /// </summary>
        private Coroutine _closeTalkBubble;

        protected void Awake()
        {
            var level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
            BuildingManager = level.BuildingManager;
            _talkBubbleText = _talkBubble.GetComponentInChildren<Localize>();
        }

        protected void Start()
        {
            _isInitialized = true;
            OnEnter();
        }

        public Button AiGetExitButton()
        {
            return _exitButton;
        }
        /// <summary>
        /// The last building is highlighted only without mouse input, to give keyboard or gamepad
        /// focus a target.
        /// </summary>
        public virtual void Exit()
        {
            BuildingManager.OnPlayerLeftBuilding();
            
            gameObject.SetActive(false);
            BuildingManager.CurrentOpenBuildingMenu = null;
            if (!InputOverlord.MouseEnabled)
            {
                BuildingManager.HighLightLastBuilding();
            }
        }

        public void OpenBuilding(Player player)
        {
            gameObject.SetActive(true);
            _player = player;
            if (_isInitialized)
            {
                OnEnter();
            }
        }

        /// <summary>
        /// Records the raw _type, not the resolved Type, once per player in BuildingsEntered.
        /// </summary>
        protected virtual void OnEnter()
        {
            _talkBubble.SetActive(false);
            
            BuildingManager.OnPlayerEnteredBuilding(this);
            
            // Tutorials appear only for the local human player.
            if (_player.IsHuman && _player.IsMe && TutorialManager.ShowTutorials)
            {
                TutorialManager.ShowTutorial(Type);
            }
            
            if (_player.IsMe)
            {
                SelectFirstObject();
            }
            
            if (!_player.IsHuman)
            {
                AI.AiDirector.Instance.EnteredBuilding();
            }

            // Online games report that the enter action has finished.
            if (GameManager.IsOnline)
            {
                NetworkManager.Instance.FinishedAction();
            }
            
            
            if (!_player.ExtraData.BuildingsEntered.Contains(_type))
            {
                _player.ExtraData.BuildingsEntered.Add(_type);
            }
        }

        protected void ShowTalkBubble(string term, bool closedAfterTime = true)
        {
            // Stopping the old close timer gives each new message the full 3.5 seconds.
            if (_closeTalkBubble != null)
            {
                StopCoroutine(_closeTalkBubble);
            }
            _talkBubble.SetActive(true);
            _talkBubbleText.Term = term;

            if (closedAfterTime)
            {
                _closeTalkBubble = StartCoroutine(CloseBubbleDuration());
            }
        }

        private IEnumerator CloseBubbleDuration()
        {
            yield return new WaitForSeconds(3.5f);
            _talkBubble.SetActive(false);
        }
        
        public void SelectFirstObject()
        {
            InputOverlord.Instance.SetSelectedGameObject(_firstSelectedObject);
        }

        public void OnSwitchBuildingClicked(Types.BuildingType buildingType)
        {
            SwitchBuilding(buildingType);
            // Switches locally first and then reports the switch; SwitchBuildingOnline only
            // switches, so it does not report the switch again.
            EventManager.Instance.ActionReceiver.PlayerSwappingTab((int)buildingType, Type);
        }
        
        public void SwitchBuilding(Types.BuildingType buildingType)
        {
            InputOverlord.Instance.SetSelectedGameObject(null);
            BuildingManager.ResetAvatarClothes();
            gameObject.SetActive(false);
            // The target menu opens with the same player.
            BuildingManager.GetBuildingMenu(buildingType).OpenBuilding(_player);
        }
        
        public void SwitchBuildingOnline(Types.BuildingType buildingType)
        {
            SwitchBuilding(buildingType);
        }
    }
}
