using System.Collections;
using UnityEngine;

namespace Buildings
{
    /// <summary>
    /// The newspaper overlay; a click or key press closes it, and leaving the market closes it
    /// at once.
    /// </summary>
    public class Newspaper : MonoBehaviour
    {
        public static Newspaper Instance;

        public GameObject NewsPaperContainer;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Hides the container once duration seconds have passed; a duration of 0 hides it at once.
        /// </summary>
        public void Hide(float duration)
        {
            if (duration <= 0f)
            {
                NewsPaperContainer.SetActive(false);
                return;
            }
            StartCoroutine(HideAfter(duration));
        }

        private IEnumerator HideAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            NewsPaperContainer.SetActive(false);
        }
    }
}
