using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;

/// <summary>
/// UI for audio settings.
/// </summary>
public class AudioSettingsWindow : DoomstarWindow
{
    public Button backBtn;
    public Slider volumeSld;
    public Slider musicSld;
    public Slider effectsSld;

    protected override void Enable()
    {
        base.Enable();
        backBtn.onClick.AddListener(DoBack);
        volumeSld.onValueChanged.AddListener(OnVolumeChanged);
        musicSld.onValueChanged.AddListener(OnMusicChanged);
        effectsSld.onValueChanged.AddListener(OnEffectsChanged);
    }

    protected override void Disable()
    {
        base.Disable();
        backBtn.onClick.RemoveListener(DoBack);
        volumeSld.onValueChanged.RemoveListener(OnVolumeChanged);
        musicSld.onValueChanged.RemoveListener(OnMusicChanged);
        effectsSld.onValueChanged.RemoveListener(OnEffectsChanged);
    }

    private void DoBack()
    {
        WindowManager.instance.OpenWindow<OptionsWindow>();
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        // Sliders take the stored volumes before base.ProcessOpen runs. Setting them fires the
        // change listeners, which write the same values back.
        volumeSld.value = AudioManager.instance.masterVolume;
        musicSld.value = AudioManager.instance.musicVolume;
        effectsSld.value = AudioManager.instance.sfxVolume;

        return base.ProcessOpen(parameters);
    }

    /// <summary>
    /// Save out any changed volumes.
    /// </summary>
    public override void FinaliseDestroy()
    {
        // Volume changes are applied live while dragging but are saved only once, when the window
        // is destroyed.
        AudioManager.instance.Save();
        base.FinaliseDestroy();
    }

    /// <summary>
    /// Update volume in style.
    /// </summary>
    /// <param name="val"></param>
    private void OnVolumeChanged(float val)
    {
        // Called on every slider step, so the volume can be heard while dragging.
        AudioManager.instance.UpdateMasterVolume(val);
    }

    /// <summary>
    /// Update volume in style.
    /// </summary>
    /// <param name="val"></param>
    private void OnMusicChanged(float val)
    {
        AudioManager.instance.UpdateMusicVolume(val);
    }

    /// <summary>
    /// Update volume in style
    /// </summary>
    /// <param name="val"></param>
    private void OnEffectsChanged(float val)
    {
        AudioManager.instance.UpdateSFXVolume(val);
    }

    /// <summary>
    /// End drag callback, so fx can easily be played.
    /// </summary>
    public void OnEndEffectsDrag()
    {
        // Plays a click once the effects slider is released, so the new effects volume can be
        // heard.
        AudioManager.instance.PlayOneShotById("UI_Click");
    }
}
