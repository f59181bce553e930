using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using MiroRix.UI;

/// <summary>
/// Display credits and handle opening twitter/web.
/// </summary>
public class CreditsWindow : DoomstarWindow
{
    /// <summary>
    /// UI callback for pushing a back button.
    /// </summary>
    public void ClickDoBack()
    {
        // In a game, closing returns to play; from the menus, it goes back to the options window.
        if (SceneManager.instance.IsInGame())
        {
            CloseSelf();
        }
        else
        {
            WindowManager.instance.OpenWindow<OptionsWindow>();
        }
    }

    /// <summary>
    /// UI callback for a credits link.
    /// </summary>
    public void ClickLew()
    {
        // Each credit button opens a fixed profile page in the external browser.
        Application.OpenURL("http://twitter.com/credits_member1");
    }

    /// <summary>
    /// UI callback for a credits link.
    /// </summary>
    public void ClickNils()
    {
        Application.OpenURL("http://twitter.com/studio_example");
    }

    /// <summary>
    /// UI callback for a credits link.
    /// </summary>
    public void ClickRich()
    {
        Application.OpenURL("http://twitter.com/credits_member2");
    }

    /// <summary>
    /// UI callback for a credits link.
    /// </summary>
    public void ClickJoe()
    {
        Application.OpenURL("http://twitter.com/credits_member3");
    }

    /// <summary>
    /// UI callback for a credits link.
    /// </summary>
    public void ClickSimon()
    {
        Application.OpenURL("http://twitter.com/credits_member4");
    }
}
