namespace MiroRix.UI
{
    /// <summary>
    /// Base of every window's open parameters. closeFunc runs after the window has closed itself.
    /// </summary>
    public class WindowParams
    {
        public System.Action closeFunc;
    }
}
