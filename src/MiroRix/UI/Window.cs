using System.Collections;
using UnityEngine;

namespace MiroRix.UI
{
    /// <summary>
    /// A window made from its prefab by WindowManager on each open and destroyed when it closes.
    /// Listeners belong in Enable and Disable, which follow OnEnable and OnDisable (a destroy
    /// disables too).
    /// </summary>
    public class Window : MonoBehaviour
    {
        private System.Action closeFunc;
        private bool isClosing;
        private bool isCallingCloseFunc;

        protected virtual void Awake()
        {
        }

        private void OnEnable()
        {
            Enable();
        }

        private void OnDisable()
        {
            Disable();
        }

        protected virtual void Enable()
        {
        }

        protected virtual void Disable()
        {
        }

        /// <summary>
        /// Overrides set up their contents and end with return base.ProcessOpen(parameters);
        /// parameters may be null.
        /// </summary>
        protected virtual IEnumerator ProcessOpen(WindowParams parameters)
        {
            closeFunc = parameters != null ? parameters.closeFunc : null;
            gameObject.SetActive(true);
            ShowWindow();
            yield break;
        }

        protected virtual IEnumerator ProcessClose()
        {
            yield break;
        }

        public virtual void ShowWindow()
        {
        }

        public virtual void FinaliseDestroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Closes, destroys and drops this window, then runs its close callback.
        /// </summary>
        protected void CloseSelf()
        {
            Close(true);
        }

        protected void SetCloseFunc(System.Action closeFunc)
        {
            this.closeFunc = closeFunc;
        }

        internal void Open(WindowParams parameters)
        {
            StartCoroutine(ProcessOpen(parameters));
        }

        /// <summary>
        /// The manager closes without the callback; a window that closes itself runs it. A second
        /// call while closing only adds the callback.
        /// </summary>
        internal void Close(bool isCallingCloseFunc)
        {
            this.isCallingCloseFunc |= isCallingCloseFunc;
            if (isClosing)
            {
                return;
            }
            isClosing = true;
            StartCoroutine(CloseCo());
        }

        private IEnumerator CloseCo()
        {
            yield return StartCoroutine(ProcessClose());

            FinaliseDestroy();
            if (WindowManager.instance != null)
            {
                WindowManager.instance.RemoveWindow(this);
            }

            if (isCallingCloseFunc && closeFunc != null)
            {
                closeFunc();
            }
        }
    }
}
