using UnityEngine;

namespace Menus
{
    /// <summary>
    /// Index ties this content panel to its tab by position.
    /// </summary>
    public class TabContent : MonoBehaviour
    {
        public int Index;
    }
}
