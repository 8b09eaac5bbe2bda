/*
 * Holds the scene references for one avatar's podium display: the avatar, the stat bar rects, the
 * score labels and icons, and the pet skeletons. Its method gives every stat bar the same fixed
 * size. It then shows and fills the score labels in order from a score array.
 */
using System.Collections.Generic;
using Missions;
using Players;
using Spines;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Level
{
    public class AvatarPodium : MonoBehaviour
    {
        public AvatarSkinController Avatar;
        public RectTransform AvatarRectTransform;
        public RectTransform PedestalRectTransform;
        public RectTransform PodiumRectTransform;
        public RectTransform ScoreGroup;

        public RectTransform Health;
        public RectTransform Education;
        public RectTransform Happiness;
        public RectTransform Wealth;
        public RectTransform Pet;
        public RectTransform Mission1;
        public RectTransform Mission2;
        public RectTransform Mission3;

        public TextMeshProUGUI ScoreLabel;
        public Text NameLabel;
        public Image OuterToken;
        public Image InnerToken;
        public Image VictoryAvatar;
        public List<TextMeshProUGUI> ScoreLabels;
        public List<GameObject> ScoreIcons;
        public List<GameObject> StarIcons;

        public SkeletonGraphic Cat;
        public SkeletonGraphic Dog;
        public SkeletonGraphic Pig;
        public SkeletonGraphic Chicken;
        public SkeletonGraphic Urn;
        
        public void SetupBarsForScores(int[] scores)
        {
            // All eight bars get this same fixed size whatever the scores are; the scores only
            // reach the text labels below.
            var newSize = new Vector2(280.2f, 58);

            Health.sizeDelta = newSize;
            Education.sizeDelta = newSize;
            Happiness.sizeDelta = newSize;
            Wealth.sizeDelta = newSize;
            Pet.sizeDelta = newSize;
            Mission1.sizeDelta = newSize;
            Mission2.sizeDelta = newSize;
            Mission3.sizeDelta = newSize;

            // The loop runs over ScoreLabels.Count, so scores and ScoreIcons each need at least
            // that many entries or the indexing throws. Score i goes to label i and icon i is
            // shown next to it; for example, scores {5, 3} fill labels 0 and 1.
            for (var i = 0; i < ScoreLabels.Count; i++)
            {
                ScoreIcons[i].gameObject.SetActive(true);
                ScoreLabels[i].gameObject.SetActive(true);
                ScoreLabels[i].text = scores[i].ToString();
            }

        }
    }
}
