using System.Collections.Generic;
using UnityEngine;

namespace MiroRix.UI
{
    /// <summary>
    /// Opens windows from their prefabs (Resources, named as the type) under this transform and
    /// keeps them, in opening order, until their close has finished.
    /// </summary>
    public class WindowManager : MonoBehaviour
    {
        public static WindowManager instance
        {
            get;
            private set;
        }

        private List<Window> windows = new List<Window>();

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Navigation: closes the current windows and opens T.
        /// </summary>
        public T OpenWindow<T>(WindowParams parameters = null) where T : Window
        {
            CloseAllWindows();
            return OpenWindowOverlay<T>(parameters);
        }

        /// <summary>
        /// Opens T on top of the current windows.
        /// </summary>
        public T OpenWindowOverlay<T>(WindowParams parameters = null) where T : Window
        {
            T window = Instantiate(Resources.Load<T>(typeof(T).Name), transform);
            window.gameObject.SetActive(true);
            windows.Add(window);
            window.Open(parameters);
            return window;
        }

        public void CloseAllWindows()
        {
            foreach (Window window in GetCurrentWindows().ToArray())
            {
                window.Close(false);
            }
        }

        public Window GetCurrentWindow()
        {
            List<Window> current = GetCurrentWindows();
            return current.Count > 0 ? current[current.Count - 1] : null;
        }

        public List<Window> GetCurrentWindows()
        {
            windows.RemoveAll(window => window == null);
            return windows;
        }

        internal void RemoveWindow(Window window)
        {
            windows.Remove(window);
        }
    }
}
