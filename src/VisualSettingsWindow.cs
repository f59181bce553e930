/*
 * Screen settings window that holds a pending resolution and full-screen choice, starting from the
 * current screen. On apply it hands them to ResolutionVerifyWindow and does not change the screen
 * itself.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using MiroRix.UI;
using UnityEngine.UI;

public class VisualSettingsWindow : DoomstarWindow
{
    public TMP_Text resolutionButtonLbl;
    public TMP_Text fullScreenButtonLbl;
    public Button applyBtn;
    public TMP_Text applyButtonLbl;

    private Resolution currentResolution;
    private bool isCurrentFullScreen;
    
    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        currentResolution = new Resolution() { width = Screen.width, height = Screen.height };
        isCurrentFullScreen = Screen.fullScreen;
        Refresh();
        return base.ProcessOpen(parameters);
    }

    private void Refresh()
    {
        resolutionButtonLbl.text = "Resolution: " + currentResolution.width + "x" + currentResolution.height;
        fullScreenButtonLbl.text = "Full screen: " + ((isCurrentFullScreen) ? "On" : "Off");

        // Apply is enabled only when the pending choice differs from the screen. At 1920x1080 full
        // screen, picking 1280x720 enables it, and picking 1920x1080 again disables it.
        applyBtn.interactable = !(currentResolution.width == Screen.width &&
                                    currentResolution.height == Screen.height &&
                                    isCurrentFullScreen == Screen.fullScreen);
        applyButtonLbl.color = (applyBtn.interactable) ? Color.white : Color.gray;
    }

    void OnResolutionChanged(Resolution newResolution)
    {
        currentResolution = newResolution;
        Refresh();
    }

    public void ClickResolution()
    {
        // OnResolutionChanged is passed as the callback; it stores the chosen resolution and
        // refreshes the labels and the apply state.
        WindowManager.instance.OpenWindowOverlay<ChooseResolutionWindow>(new ChooseResolutionWindowParams() { ChooseResolutionFunc = OnResolutionChanged });
    }

    public void ClickFullScreen()
    {
        isCurrentFullScreen = !isCurrentFullScreen;
        Refresh();
    }

    public void ClickApply()
    {
        SetCloseFunc(() =>
        {
            WindowManager.instance.OpenWindow<ResolutionVerifyWindow>(new ResolutionVerifyWindowParams() { isFullScreen = isCurrentFullScreen, newResolution = currentResolution });
        });
        CloseSelf();
    }

    public void ClickBack ()
    {
        // Going back opens OptionsWindow without applying, and the pending choice is dropped.
        WindowManager.instance.OpenWindow<OptionsWindow>();
    }
}
