/*
 * Show switches the TheGuard object on or off through SetActive.
 */
using UnityEngine;

namespace Menus
{
    public class AnimationGuard : MonoBehaviour
    {
        public GameObject TheGuard;

        public void Show(bool value)
        {
            TheGuard.SetActive(value);
        }
    }
}
