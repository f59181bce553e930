/*
 * Fades a window's canvas groups in when it is shown and out before it closes, all together
 * through one iTween tween whose updates copy a single alpha value onto every group. The fade
 * length is scaled by how far the first group's alpha has to travel, so a fade that interrupts
 * another one stays proportional. Closing waits for the fade-out before running the base close.
 */
using MiroRix.UI;
using System.Collections;
using UnityEngine;

public class DoomstarWindowParams : WindowParams {
    public bool isShowBG;
}

public class DoomstarWindow : Window {
    protected const float DEFAULT_ANIM_LENGTH = .1f;
    
    public GameObject bgFade;
    public CanvasGroup[] canvasGroups;

    protected float animationLength = DEFAULT_ANIM_LENGTH;

    protected override void Awake() {
        base.Awake();

        // Every group starts invisible, so the first AnimateIn always fades from 0.
        for (int i = 0; i < canvasGroups.Length; i++) {
            canvasGroups[i].alpha = 0f;
        }
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters) {
        // The background fade is turned off first and is turned on again only when SceneManager
        // reports the game is in play.
        if (bgFade != null) {
            bgFade.gameObject.SetActive(false);
        }

        if (bgFade != null && SceneManager.instance.IsInGame()) {
            bgFade.gameObject.SetActive(true);
        }

        return base.ProcessOpen(parameters);
    }

    public override void ShowWindow() {
        base.ShowWindow();

        AnimateIn();
    }

    protected virtual void OnOpenComplete() { }

    protected override IEnumerator ProcessClose() {
        float dynamicAnimLength = AnimateOut();

        // The base close runs only after the fade-out time has passed.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(dynamicAnimLength));

        yield return StartCoroutine(base.ProcessClose());
    }

    private void AnimateIn() {
        iTween.Stop(gameObject);

        // iTween calls OnAnimateUpdate and OnOpenComplete by name, so renaming either method
        // silently stops the fade. The time is scaled by the alpha still to gain: with alpha 0.4
        // and length 0.1 it is 0.06 seconds.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", animationLength * (1f - canvasGroups[0].alpha),
            "from", canvasGroups[0].alpha,
            "to", 1f,
            "easetype", iTween.EaseType.easeInOutSine,
            "onupdate", "OnAnimateUpdate",
            "oncomplete", "OnOpenComplete"
        ));
    }

    private float AnimateOut() {
        // Canvas group 0 must exist. At alpha 0.4 the fade-out takes 0.04 seconds.
        float dynamicAnimLength = animationLength * canvasGroups[0].alpha;
        iTween.Stop(gameObject);

        iTween.ValueTo(gameObject, iTween.Hash(
            "time", dynamicAnimLength,
            "from", canvasGroups[0].alpha,
            "to", 0f,
            "easetype", iTween.EaseType.easeInOutSine,
            "onupdate", "OnAnimateUpdate"
        ));

        return dynamicAnimLength;
    }

    private void OnAnimateUpdate(float val) {
        for (int i = 0; i < canvasGroups.Length; i++) {
            canvasGroups[i].alpha = val;
        }
    }
}
