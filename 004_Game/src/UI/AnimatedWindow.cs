using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    public class AnimatedWindow : BaseWindow
    {
        [SerializeField]
        protected Button closeButton = null;

        private bool isDestroyed;

        #region Properties
        public bool IsOverlayCanvas { get; set; }
        #endregion

        public UnityAction Closed = delegate { };
        public UnityAction AfterClosing = delegate { };

        /// <summary>
        /// Close returns early once a close has begun, so a second close
        /// request cannot replay the sound, callbacks or Destroy.
        /// </summary>
        public override void Close()
        {
            if (isDestroyed)
                return;
            isDestroyed = true;

            base.Close();
            // Clear the shared current-window slot only if this window holds it, so another window
            // that took it is kept.
            if (BaseWindow.Current == this)
                BaseWindow.Current = null;

            if (this != null)
            {
                Animator anim = GetComponent<Animator>();
                if (anim != null)
                {
                    anim.Play("scale_out");
                }
            }

            // Closed fires at once, then AfterClosing and Destroy follow 0.2 seconds later, which
            // gives the scale_out animation time to play.
            StartCoroutine(CloseRoutine());
        }

        protected override IEnumerator CloseRoutine()
        {
            Sounds.PlaySound("window_close", 0.0f, 0.35f);
            Closed();
            yield return new WaitForSeconds(0.2f);
            AfterClosing();
            Destroy(gameObject);
            isDestroyed = true;
        }

        protected virtual void Start()
        {
            // The first window to start takes the shared current slot; later windows leave it to
            // the one already open.
            if (BaseWindow.Current == null) BaseWindow.Current = this;

            // Overlay canvases draw without a camera, so only the other canvas modes get one
            // assigned here.
            if (!IsOverlayCanvas)
            {
                Canvas canvas = GetComponent<Canvas>();
                UIHelper.SetCamera(canvas);
            }
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(Close);
            }

            Sounds.PlaySound("window_open", 0.0f, 0.35f);
        }

        /// <summary>
        /// The back key closes the window once: base.Clicked already calls Close, and a second
        /// Close would pop another window off the stack.
        /// </summary>
        public override void Clicked()
        {
            base.Clicked();
        }
    }
}
