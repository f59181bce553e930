/*
 * Build and platform settings held in one shared instance; Awake picks the itch.io update channel
 * that matches the running platform.
 */
using UnityEngine;
using MiroRix.UI;

public class DoomstarSettings : ResourceSingleton<DoomstarSettings>
{
    public enum BuildType { Development, Production	}
    public enum PlatformType { Itch, Steam }

    public BuildType        buildType;
    public PlatformType     platformType;
	public string			version;
	public int				bundleVersion;
	public int				apiVersion;
    public string winItchChannel;
    public string osxItchChannel;
    public string myItchChannel { get; private set; }

    [HideInInspector] public bool isUpdateAvailable = false;

    void Awake ()
    {
        // The Windows player and editor use the Windows channel, and only the macOS player uses
        // the macOS one; on any other platform myItchChannel stays null.
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            myItchChannel = winItchChannel;
        }
        else if(Application.platform == RuntimePlatform.OSXPlayer)
        {
            myItchChannel = osxItchChannel;
        }
    }
}
