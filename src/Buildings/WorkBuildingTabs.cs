/*
 * Adds tabs to a work building, with _contents, _tabs and _firstButtons as parallel lists indexed
 * by tab. A tab click reports the swap to the action receiver and calls OnTabClicked, which shows
 * only that tab's content, updates tab visuals and selects its first button. TabForward and
 * TabBack wrap around and press the tab's button, so they report too.
 */
using System.Collections.Generic;
using Events;
using Buildings.Items;
using Inputs;
using Menus;
using UnityEngine;

namespace Buildings
{
    public class WorkBuildingTabs : WorkBuilding
    {
        [SerializeField]
        protected List<GameObject> _contents;
        [SerializeField]
        protected List<TabButton> _tabs;
        [SerializeField]
        protected List<GameObject> _firstButtons;

        /// <summary>
        /// Maps item id to the tab holding it, for the AI helpers below.
        /// </summary>
        protected Dictionary<int, int> _itemPos;

        protected int _currentTab;
        
        protected new void Start()
        {
            base.Start();
            _exitButton.onClick.AddListener(Exit);

            for (var j = 0; j < _tabs.Count; j++)
            {
                // Loop-local copy so each listener keeps its own index.
                var index = j;
                _tabs[j].Button.onClick.AddListener(() => { ChangeTabs(index); });
            }

            // Keep first tab open
            for (var i = 1; i < _tabs.Count; i++)
            {
                _contents[i].SetActive(false);
            }
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            // Entry always resets to the first tab, without reporting a swap.
            OnTabClicked(0);
        }

        public void TabForward()
        {
            _contents[_currentTab].SetActive(false);
            _currentTab++;

            // Wraps around: with 3 tabs, moving forward from 2 returns to 0, and moving back from
            // 0 goes to 2.
            if (_currentTab >= _contents.Count)
            {
                _currentTab = 0;
            }

            _tabs[_currentTab].Button.onClick.Invoke();
        }
        
        public void TabBack()
        {
            _contents[_currentTab].SetActive(false);
            _currentTab--;

            if (_currentTab < 0)
            {
                _currentTab = _contents.Count - 1;
            }

            _tabs[_currentTab].Button.onClick.Invoke();
        }

        private void ChangeTabs(int index)
        {
            EventManager.Instance.ActionReceiver.PlayerSwappingTab(index, Type);
            OnTabClicked(index);
        }

        public virtual void OnTabClicked(int index)
        {
            _currentTab = index;
            for (int i = 0; i < _contents.Count; i++)
            {
                _tabs[i].SetButtonOff();
                _contents[i].SetActive(i == index);
            }
            _tabs[index].SetButtonOn();

            _firstSelectedObject = _firstButtons[index].gameObject;
            InputOverlord.Instance.SetSelectedGameObject(_firstButtons[index].gameObject);
        }

        #region Used by AI
        public void AiEnableTabContainingItem(int id)
        {
            // Indexes directly, so an id missing from _itemPos throws; GetItemButton checks first.
            var pos = _itemPos[id];
            OnTabClicked(pos);
        }
        
        /// <summary>
        /// Hides the base method, so callers holding a WorkBuilding reference get the base lookup
        /// without the tab switch. When the found button is inactive, its tab is opened so the
        /// button becomes usable.
        /// </summary>
        public new ItemButton GetItemButton(int id)
        {
            var itemButton =  base.GetItemButton(id);
            if (itemButton != null)
            {
                if (!itemButton.gameObject.activeInHierarchy)
                {
                    if (_itemPos.ContainsKey(id))
                    {
                        OnTabClicked(_itemPos[id]);
                    }
                }
            }
            return itemButton;
        }
        #endregion
    }
}
