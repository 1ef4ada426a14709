/*
 * Drives a consent dialog canvas that survives scene loads. Awake picks the CanvasScaler reference
 * resolution for the screen's shape and starts with the dialog and indicator hidden. The show and
 * hide methods fade a CanvasGroup's alpha through DoOnEveryUpdate, and each completion callback
 * writes the exact end value, so the final state holds even with duration 0. The buttons stay
 * non-interactive during fades and are enabled only when a dialog fade-in completes, and
 * HideBackground by default destroys the whole object when its fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Consent
{
    public class ConsentDialog : MonoBehaviour
    {
        [SerializeField]
        CanvasScaler scaler;
        /// <summary>
        /// Reference resolutions keyed by screen shape; Awake copies exactly one of them, or none
        /// if the format matches no case.
        /// </summary>
        readonly Vector2 ReferenceResolutionForPortrait = new Vector2(450, 800);
        readonly Vector2 ReferenceResolutionForSquare = new Vector2(900, 900);
        readonly Vector2 ReferenceResolutionForLandscape = new Vector2(1600, 900);

        [Space]
        [SerializeField]
        CanvasGroup background;

        [Space]
        [SerializeField]
        CanvasGroup dialog;
        [SerializeField]
        Button plivacyPolicyButton;
        public Button PlivacyPolicyButton
        {
            get { return plivacyPolicyButton; }
        }
        [SerializeField]
        Button acceptButton;
        public Button AcceptButton
        {
            get { return acceptButton; }
        }

        [Space]
        [SerializeField]
        RectTransform indicator;
        Coroutine rotateIndicator;

        void Awake()
        {
            // Keeps the dialog alive across scene loads; HideBackground with destroys set is what
            // removes it.
            DontDestroyOnLoad(gameObject);

            ScreenUtility.ScreenFormat format = ScreenUtility.GetScreenFormat();
            switch (format)
            {
                case ScreenUtility.ScreenFormat.Portrait:
                    scaler.referenceResolution = ReferenceResolutionForPortrait;
                    break;
                case ScreenUtility.ScreenFormat.Square:
                    scaler.referenceResolution = ReferenceResolutionForSquare;
                    break;
                case ScreenUtility.ScreenFormat.Landscape:
                    scaler.referenceResolution = ReferenceResolutionForLandscape;
                    break;
            }

            // Both calls use duration 0, so the dialog and indicator end up inactive while the
            // background keeps its authored state.
            HideDialog();
            HideIndicator();
        }

        public void ShowBackgrond(float duration = 0)
        {
            background.gameObject.SetActive(true);
            background.alpha = 0;
            this.DoOnEveryUpdate(duration, (t) =>
           {
               // t divided by duration gives the fade fraction; with duration 0.5 and t 0.25 the
               // alpha is Lerp(0, 1, 0.5) = 0.5.
               float time = t / duration;
               background.alpha = Mathf.Lerp(0, 1, time);
           }, () =>
           {
               background.alpha = 1;
           });
        }

        public void HideBackground(float duration = 0, bool destroys = true)
        {
            background.alpha = 1;
            this.DoOnEveryUpdate(duration, (t) =>
           {
               float time = t / duration;
               background.alpha = Mathf.Lerp(1, 0, time);
           }, () =>
           {
               background.alpha = 0;
               background.gameObject.SetActive(false);
               // With destroys left true, the whole object, dialog and indicator included, is
               // destroyed once the background has faded out.
               if (destroys)
               {
                   Destroy(gameObject);
               }
           });
        }

        public void ShowDialog(float duration = 0)
        {
            dialog.gameObject.SetActive(true);
            dialog.alpha = 0;

            // disable interaction
            plivacyPolicyButton.interactable = false;
            acceptButton.interactable = false;

            // The buttons disabled above stay off for the whole fade and are re-enabled only in
            // the completion callback.
            this.DoOnEveryUpdate(duration, (t) =>
           {
               float time = t / duration;
               dialog.alpha = Mathf.Lerp(0, 1, time);
           }, () =>
           {
               dialog.alpha = 1;

               // enable interaction again
               plivacyPolicyButton.interactable = true;
               acceptButton.interactable = true;
           });
        }

        public void HideDialog(float duration = 0)
        {
            // disable interaction
            plivacyPolicyButton.interactable = false;
            acceptButton.interactable = false;

            // The buttons are disabled at once and nothing here turns them back on; only a later
            // ShowDialog completion does.
            this.DoOnEveryUpdate(duration, (t) =>
           {
               float time = t / duration;
               dialog.alpha = Mathf.Lerp(1, 0, time);
           }, () =>
           {
               dialog.alpha = 0;
               dialog.gameObject.SetActive(false);
           });
        }

        public void ShowIndicator()
        {
            // Stopping any earlier rotation first keeps a single rotation coroutine running when
            // ShowIndicator is called twice.
            if (rotateIndicator != null)
            {
                StopCoroutine(rotateIndicator);
            }

            indicator.gameObject.SetActive(true);
            // Each callback turns the indicator 30 degrees about its forward axis, so 12 callbacks
            // make one full turn.
            rotateIndicator = this.DoRepeatedly(0.1f, (a) =>
            {
                indicator.Rotate(Vector3.forward * 30);
            });
        }

        public void HideIndicator()
        {
            if (rotateIndicator != null)
            {
                StopCoroutine(rotateIndicator);
            }
            indicator.gameObject.SetActive(false);
        }
    }
}
