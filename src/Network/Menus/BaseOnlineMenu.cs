/*
 * Shows and hides a menu panel in two timed steps and marks the shared NetworkMenuSystem as
 * animating in between. Showing turns Root on at once but gives focus to FirstSelectedObject and
 * lowers the animation guard only after the delay. Hiding drops focus and raises the guard at once
 * but turns Root off only after the delay, so the slide-out tweens in subclasses stay visible.
 */
using System.Collections;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Network.Menus
{
    public class BaseOnlineMenu : MonoBehaviour
    {
        // Config Fields
        public NetworkMenuSystem         NetworkMenuData;
        public NetworkMenuSystemForPhoton NetworkMenuSystemForPhoton;
        public NetworkMenuSystemForSteam  NetworkMenuSystemForSteam;
        
        public GameObject                Root;
        public GameObject                FirstSelectedObject;
        public NetworkMenuType           MenuType;
        
        public void InternalShow()
        {
            StartCoroutine(ShowRoutine());
        }

        public void InternalHide()
        {
            StartCoroutine(HideRoutine());
        }

        private IEnumerator ShowRoutine(float delay = NetworkMenuSystem.AnimationTime)
        {
            Root.SetActive(true);

            // CurrentMenu reads Animating for the whole delay and becomes MenuType only after it,
            // so anything that reads it mid-transition gets Animating.
            NetworkMenuData.CurrentMenu = NetworkMenuType.Animating;

            yield return new WaitForSeconds(delay);

            NetworkMenuData.CurrentMenu = MenuType;

            EventSystem.current.SetSelectedGameObject(FirstSelectedObject);

            NetworkMenuData.AnimationGuard.Show(false);
        }

        private IEnumerator HideRoutine(float delay = NetworkMenuSystem.AnimationTime)
        {
            EventSystem.current.SetSelectedGameObject(null);

            // The guard is lowered only at the end of a show routine, so a hide that no show
            // follows leaves it raised and CurrentMenu at Animating.
            NetworkMenuData.AnimationGuard.Show(true);

            NetworkMenuData.CurrentMenu = NetworkMenuType.Animating;

            yield return new WaitForSeconds(delay);

            Root.SetActive(false);
        }
    }
}
