using System;
using UnityEngine;

/// <summary>
/// Posts game events to a Slack channel. No Slack is reachable, so an active poster logs the post.
/// </summary>
public class SlackPoster : ResourceSingleton<SlackPoster>
{
    public bool isActive;

    private Func<string> getUserInfo;

    public void SetGetUserInfo(Func<string> getUserInfo)
    {
        this.getUserInfo = getUserInfo;
    }

    public void PostToSlack(string channel, string message)
    {
        if (!isActive)
        {
            return;
        }
        string userInfo = getUserInfo != null ? getUserInfo() : string.Empty;
        Debug.Log("[slack #" + channel + "] " + userInfo + " " + message);
    }
}
