/*
 * Holds the data and UI references for one game entry: its lobby id, branch and version, a button,
 * and labels for the number, host, player count, game length, mode and time limit.
 */
using I2.Loc;
using Players;
using FontStyle = TMPro.FontStyles;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Types;

namespace Network
{
    public class GameEntryWidget : MonoBehaviour
    {
        public string LobbyId;
        public OnlineType Branch;
        public int Version;
        public Button Button;
        public TextMeshProUGUI NumberLabel;
        public Text HostNameLabel;
        public TextMeshProUGUI PlayerCountLabel;
        public Localize GameLengthLabel;
        public Localize GameModeLabel;
        public Localize TimeLimitLabel;
        public LocalizationParamsManager ParamsManager;
    }
}
