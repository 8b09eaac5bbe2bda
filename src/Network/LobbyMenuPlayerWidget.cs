/*
 * Unity component holding inspector-assigned UI references for one lobby player entry.
 */
namespace Network
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class LobbyMenuPlayerWidget : MonoBehaviour
    {
        /// <summary>
        /// Hidden in the inspector, so it must be assigned from code.
        /// </summary>
        [HideInInspector] public string Id;

        public Image AvatarImage;

        public Image ReadyMark;

        public Text Name;

        public TextMeshProUGUI Rank;
    }
}
