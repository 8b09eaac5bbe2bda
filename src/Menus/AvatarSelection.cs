/*
 * Runs avatar picking for every player in turn. Each of the six menu buttons maps by index to an
 * AvatarType, and clicking one assigns that avatar to the current player and moves on to the next.
 * A set of taken avatars stops the same one being picked twice, and the clicked button is restyled
 * with a player label and a left or right selected sprite. Entering the menu forward or back calls
 * Reload, which restarts at player one. Going back, or finishing, restores the buttons' first
 * sprites, hover colours and labels. Once every player has an avatar, the menu switches to time
 * limit selection.
 */
using System.Collections.Generic;
using I2.Loc;
using Spines;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The menu the user uses to select their avatar.
/// </summary>
namespace Menus
{
    public class AvatarSelection : GameMenu
    {
        private readonly Vector2 _avatarAnimationOffset = new Vector2(1000f, 0);

        /// <summary>
        /// This is the number of avatar buttons; Start and the sprite split both assume
        /// _menuButtons has at least this many entries.
        /// </summary>
        private const int AvatarCount = 6;

        /// <summary>
        /// Each button's starting sprite is saved in Awake, so ResetButtons can undo the selected
        /// sprite later.
        /// </summary>
        private List<Sprite> _buttonsFirstSprites = new List<Sprite>();

        public AvatarSkinController AvatarController;

        [SerializeField] Localize _playerName;

        [SerializeField] private Localize[] _labels;

        public Sprite SelectedAvatarsLeft, SelectedAvatarsRight;

        private RectTransform _avatarRectTransform;

        /// <summary>
        /// This is the index into the player list of whoever is choosing now; Reload sets it back
        /// to 0.
        /// </summary>
        private int _currentPlayer;
        /// <summary>
        /// This set holds the avatars taken this round; Reload creates it, so it is null until the
        /// menu has animated in.
        /// </summary>
        private HashSet<AvatarType> _selectedAvatars;

        protected void Awake()
        {
            for (int i = 0; i < _menuButtons.Length; i++)
            {
                _buttonsFirstSprites.Add(_menuButtons[i].GetComponent<Image>().sprite);
            }
        }

        protected void Start()
        {
            _labels = new Localize[AvatarCount];

            for (int i = 0; i < AvatarCount; i++)
            {
                // The index is copied because the lambda would otherwise capture the shared loop
                // variable, and every button would pass 6.
                int idx = i;
                _menuButtons[i].onClick.AddListener(() => { OnAvatarButtonClicked(idx); });
            }

            UpdateHeader();

            for (int i = 0; i < AvatarCount; i++)
            {
                _labels[i] = _menuButtons[i].GetComponentInChildren<Localize>(true);
            }

            _contentInPos = new Vector2(0, _contentRect.anchoredPosition.y);
            _logoOutPos = new Vector2(0, _headerRect.sizeDelta.y + 25f);
            _logoInPos = new Vector2(0, _headerRect.anchoredPosition.y);

            _avatarRectTransform = AvatarController.GetComponent<RectTransform>();
        }

        public override void AnimateIn()
        {
            base.AnimateIn();
            Reload();
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            ResetButtons();
        }

        public void ChangeAvatarSkin(AvatarType avatarType)
        {
            AvatarController.UpdateAvatar(avatarType, ClothesType.Tier1, BuildingType.None);
        }

        private void UpdateHeader()
        {
            _playerName.GetComponent<Localize>().Term = "k_menu_player";

            //To get a player 1, 2, 3, 4 and so on name.
            var tmpTxt = _playerName.GetComponent<TextMeshProUGUI>();
            // This appends a 1-based player number; for example, _currentPlayer 0 shows the term's
            // text followed by " 1".
            tmpTxt.text = tmpTxt.text + " " + (_currentPlayer + 1);
        }


        /// <summary>
        /// Assign the avatar to the current player and move on to the next player.
        /// </summary>
        /// <param name="avatar">The avatar chosen by the current player.</param>
        private void AssignAvatar(AvatarType avatar)
        {
            var players = Menu.Game.PlayerShepherd.GetPlayers();

            players[_currentPlayer].AvatarType = avatar;
            
            _currentPlayer++;

            // For example, with three players the third pick raises _currentPlayer to 3, which
            // equals the count and ends the selection.
            if (_currentPlayer == players.Count)
            {
                ResetButtons();
                Menu.SwitchMenu(GameMenuType.TimeLimitSelection);
            }
            else
            {
                UpdateHeader();

                //Set these lines after the header update.
                for (var i = AvatarCount - 1; i >= 0; i--)
                {
                    // The loop walks down from the last button, so the last free button it finds,
                    // the lowest index, ends up selected. With avatars 0 and 2 taken, button 1
                    // gets focus.
                    if (_selectedAvatars.Contains((AvatarType) i) == false)
                    {
                        EventSystem.current.SetSelectedGameObject(_menuButtons[i].gameObject);
                    }
                }
            }
        }

        private void OnAvatarButtonClicked(int index)
        {
            AvatarType avatarType = (AvatarType) index;

            // A click on a taken avatar is ignored, so no two players can share an avatar.
            if (_selectedAvatars.Contains(avatarType))
            {
                return;
            }

            _selectedAvatars.Add(avatarType);
            Component button = _menuButtons[index];

            var txt = LocalizationManager.GetTranslation("k_menu_player");
            txt = txt + " " + (_currentPlayer + 1);
            var text = _menuButtons[index].GetComponentInChildren<TextMeshProUGUI>();
            text.text = txt;
            text.color = Color.white;
            // Turning off the hover colour keeps the white player label from changing colour under
            // the pointer.
            button.GetComponent<TextMeshProButtonEffects>().TextColorOnHover = false;

            // AvatarCount / 2 is 3, so buttons 0 to 2 get the left sprite and buttons 3 to 5 get
            // the right one.
            button.GetComponent<Image>().sprite = index < AvatarCount / 2
                ? SelectedAvatarsLeft
                : SelectedAvatarsRight;

            AssignAvatar(avatarType);
        }

        public override void AnimateInBack()
        {
            base.AnimateInBack();
            Reload();
        }

        protected override void AnimationFinished()
        {
        }

        /// <summary>
        /// This is called on both forward and back entry, so a returning user starts over from
        /// player one with no avatars taken and the first avatar previewed.
        /// </summary>
        private void Reload()
        {
            _currentPlayer = 0;
            _selectedAvatars = new HashSet<AvatarType>();
            AvatarController.UpdateAvatar(AvatarType.Avatar1, ClothesType.Tier1, BuildingType.None);
            UpdateHeader();
        }

        private void ResetButtons()
        {
            // This turns hover colouring back on and resets the text colour that was forced to
            // white on clicked buttons.
            for (int i = 0; i < _menuButtons.Length; i++)
            {
                var textMesh = _menuButtons[i].GetComponent<TextMeshProButtonEffects>();
                textMesh.TextColorOnHover = true;
                textMesh.ResetTextColor();
            }

            for (int i = 0; i < _buttonsFirstSprites.Count; i++)
            {
                var sprite = _buttonsFirstSprites[i];
                _menuButtons[i].GetComponent<Image>().sprite = sprite;
            }

            for (int i = 0; i < _labels.Length; i++)
            {
                _labels[i].Term = "";
            }
        }
    }
}
