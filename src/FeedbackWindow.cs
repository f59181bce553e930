using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using MiroRix.UI;

/// <summary>
/// Display feedback routes and handle opening.
/// </summary>
public class FeedbackWindow : DoomstarWindow
{
    /// <summary>
    /// UI callback from clicking back.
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
    /// UI callback from clicking community.
    /// </summary>
    public void ClickDoCommunity()
    {
        Analytics.CustomEvent("Click_Community");
        // Steam builds use the overlay; Default builds open the web page. Any other platform does
        // nothing beyond the analytics event.
        if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam)
        {
            Steamworks.SteamFriends.ActivateGameOverlay("Community");
        }
        else if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Itch)
        {
            Application.OpenURL("https://studio.example/doomstar/community");
        }
    }

    /// <summary>
    /// UI callback from clicking email.
    /// </summary>
    public void ClickEmail()
    {
        Analytics.CustomEvent("Click_Email");
        // The mailto link opens the system's default mail client.
        Application.OpenURL("mailto:info@studio.example");
    }

    /// <summary>
    /// UI callback from clicking twitter.
    /// </summary>
    public void ClickTwitter()
    {
        Analytics.CustomEvent("Click_Twitter");
        Application.OpenURL("http://twitter.com/studio_example");
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        // Logged on each opening, before base processing.
        Analytics.CustomEvent("Open_Feedback");
        return base.ProcessOpen(parameters);
    }
}
