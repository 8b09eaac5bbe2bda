using System.Collections;
using Inputs;
using Types;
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
        /// Opens the newspaper over the market; input goes to it until it is closed, and the market's
        /// selected button lets go, so the key that closes the paper does not press it.
        /// </summary>
        public void Show()
        {
            NewsPaperContainer.SetActive(true);
            InputOverlord.Instance.SetSelectedGameObject(null);
            InputOverlord.Instance.SetGameMode(InputGameMode.Newspaper);
        }

        /// <summary>
        /// Hides the container once duration seconds have passed; a duration of 0 hides it at once.
        /// A pending hide is dropped. Input goes back to the building.
        /// </summary>
        public void Hide(float duration)
        {
            StopAllCoroutines();
            if (duration <= 0f)
            {
                Close();
                return;
            }
            StartCoroutine(HideAfter(duration));
        }

        private IEnumerator HideAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            Close();
        }

        private void Close()
        {
            NewsPaperContainer.SetActive(false);
            InputOverlord.Instance.SetGameMode(InputGameMode.Building);
        }
    }
}
