/*
 * Shows a feedback form and emails its text through the SendGrid client. Submitting first checks a
 * cooldown and a minimum length, then locks the form with Loading(true) and runs SendEmail as a
 * coroutine. That coroutine polls the send task each fixed update for up to TimeoutSeconds. A
 * timeout or failed send reports an error and unlocks the form; a success starts the cooldown,
 * clears the text, reports success and hides the form. Messages to the user go through
 * Game.MessageQueue as localization keys.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using Network;
using SendGrid;
using SendGrid.Helpers.Mail;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace Menus
{
    public class FeedbackCanvas : MonoBehaviour
    {
        /// <summary>
        /// This is how many seconds SendEmail waits before giving up, measured in real time, so
        /// time scale has no effect.
        /// </summary>
        private const float TimeoutSeconds = 20;
        /// <summary>
        /// This is the minimum input length for a send; for example, 19 characters is refused as
        /// too short.
        /// </summary>
        private const int MinText = 20;
        /// <summary>
        /// This is the cooldown in seconds after a successful send, which is five minutes.
        /// </summary>
        private const int SpamTimeout = 300;
        private const string Key = "YOUR_SENDGRID_API_KEY";
        public RectTransform Form;
        public TMP_InputField InputField;
        public Button SendButton;
        public Button CloseButton;
        public RectTransform LoadingImage;
        /// <summary>
        /// The mail API's address, such as "http://localhost:8080"; empty for SendGrid's own.
        /// </summary>
        public string Host;

        /// <summary>
        /// New submissions are refused until real time passes this value; it starts at 0, so the
        /// first submit is never blocked.
        /// </summary>
        private float _spamTimeout;

        private void Start()
        {
            SendButton.onClick.AddListener(OnSubmitButtonClicked);
            CloseButton.onClick.AddListener(Hide);

            // The loading icon spins half a turn per second forever; after this it is only shown
            // or hidden, never restarted.
            LoadingImage.DORotate(new Vector3(0, 0, 180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear)
                .Play();

            Loading(false);
        }

        public void Show()
        {
            Form.gameObject.SetActive(true);
        }

        public void Hide()
        {
            Loading(false);

            Form.gameObject.SetActive(false);
            // Clearing the focus means no hidden control stays selected.
            EventSystem.current.SetSelectedGameObject(null);
        }

        public void Loading(bool value)
        {
            LoadingImage.gameObject.SetActive(value);
            // While loading, every control is locked, so the form can be neither resubmitted nor
            // closed mid-send.
            SendButton.interactable = !value;
            CloseButton.interactable = !value;
            InputField.interactable = !value;
        }

        private void OnSubmitButtonClicked()
        {
            if (_spamTimeout > Time.realtimeSinceStartup)
            {
                Game.MessageQueue.Instance.AddMessage("k_message_feedback_spam_wait", true);
                return;
            }

            if (InputField.text.Length >= MinText)
            {
                Loading(true);
                StartCoroutine(SendEmail());
            }
            else
            {
                Game.MessageQueue.Instance.AddMessage("k_message_feedback_to_short", true);
            }
        }

        private IEnumerator SendEmail()
        {
            // An empty Host passes null, so the client uses its default address.
            var client = new SendGrid.SendGridClient(Key, string.IsNullOrEmpty(Host) ? null : Host);

            var from = new EmailAddress("no-reply@no-reply.com", "NTTR User");
            var subject = "No Time to Relax In-Game Feedback";
            const string to = "feedback@studio.example";
            const string toName = "Game Studio";
            
            var text = InputField.text + " \n\nUtgafa: " + NetworkManager.BuildVersion;
            var htmlContent = "";
            var email = MailHelper.CreateSingleEmail(from, new EmailAddress(to, toName), subject, text, htmlContent);

            Task<Response> response = client.SendEmailAsync(email);

            // The coroutine checks the task once per fixed update instead of blocking the main
            // thread on it.
            float timeOut = Time.realtimeSinceStartup + TimeoutSeconds;
            while (response.IsCompleted == false)
            {
                yield return new WaitForFixedUpdate();

                if (Time.realtimeSinceStartup > timeOut)
                {
                    Game.MessageQueue.Instance.AddMessage("k_message_failed_to_send_feedback", false);
                    Loading(false);
                    yield break;
                }
            }

            // A send that threw or was refused is reported as failed, with no cooldown.
            if (!response.IsCompletedSuccessfully || !response.Result.IsSuccessStatusCode)
            {
                Game.MessageQueue.Instance.AddMessage("k_message_failed_to_send_feedback", false);
                Loading(false);
                yield break;
            }

            // The cooldown starts when the send succeeds.
            _spamTimeout = Time.realtimeSinceStartup + SpamTimeout;
            InputField.text = "";
            
            Game.MessageQueue.Instance.AddMessage("k_message_feedback_sent", false);

            Hide();
        }

        public void OnClickDiscordButton()
        {
            Application.OpenURL("https://discord.example/invite");
        }
    }
}
