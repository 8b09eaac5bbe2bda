/*
 * Component whose only method is an empty Awake.
 */
using UnityEngine;

namespace Assets.Scripts.Nintendo
{
    public class HideOnSwitch : MonoBehaviour
    {
        private void Awake()
        {
        }
    }
}
