/*
 * Fills BackersLabel from the BackerList text asset when the Odin Inspector button is pressed. The
 * whole text is trimmed, split on newlines, each line trimmed again, then rejoined with single
 * newlines, and each step is logged.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class AboutMenu : MonoBehaviour
    {
        public List<String> Backers;

        public Text BackersLabel;

        public TextAsset BackerList;

        [Button]
        public void AddBackers()
        {
            var backerText = BackerList.text.Trim();
            string[] lines = backerText.Split('\n');
            
            Debug.Log(backerText);
            for (var i = 0; i < lines.Length; i++)
            {
                // Because the split is only on '\n', this per-line trim also strips any '\r' left
                // over from Windows line endings.
                lines[i] = lines[i].Trim();
                Debug.Log(lines[i]);
            }
            string joined = String.Join("\n", lines);
            BackersLabel.text = joined;
        }
    }
}
