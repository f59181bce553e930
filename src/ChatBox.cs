/*
 * Shows a series of text lines in one label: it fades the group in with iTween, holds each line
 * for a time based on its length, then fades out. Display copies the list and shows the first line
 * at once. DisplayCo cycles through the rest, and a new Display stops the previous coroutine.
 * curFade, set by the fade callback, drives the group's alpha.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ChatBox : MonoBehaviour
{
    public const float animLength = 0.2f;

    public CanvasGroup mainGrp;
    public TMP_Text mainLbl;

    private float curFade;
    private float minLength = 2;
    private Coroutine coroutine;
    private List<string> content;

    private void Awake()
    {
        gameObject.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Each character adds 0.03 s, so a 20-character line on a base of 2 holds for 2 + 0.6 = 2.6 s.
    /// </summary>
    private float CalculateAnimLength(string content, float baseLength)
    {
        //calculate a slightly longer animation period based on content length
        return baseLength + content.Length * 0.03f;
    }

    public void Reset()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        mainLbl.text = string.Empty;
        mainGrp.alpha = 0;
    }

    /// <summary>
    /// Untimed lines hold for 99999 s each, which keeps the box up.
    /// </summary>
    public float Display(List<string> content, bool isTimed = true)
    {
        return Display(content, isTimed ? minLength : 99999);
    }

    /// <summary>
    /// content must hold at least one string, because index 0 is read without a check; the returned
    /// duration covers only the first line.
    /// </summary>
    public float Display(List<string> content, float length)
    {
        gameObject.SetActive(true);

        this.content = new List<string>(content);

        //do immediately so UI gets size
        mainLbl.text = this.content[0];
        this.content.RemoveAt(0);

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = StartCoroutine(DisplayCo(length));

        return CalculateAnimLength(mainLbl.text, length);
    }

    private IEnumerator DisplayCo(float length)
    {
        //iTween appear
        var animLen = (1 - curFade) * animLength;

        // Fade-in time scales with the fade still remaining, for example 0.1 s from curFade 0.5.
        // OnUpdateFade is looked up by name on this GameObject, so renaming it stops the fade.
        iTween.ValueTo(gameObject, iTween.Hash("time", animLen, "from", curFade, "to", 1f, "onupdate", "OnUpdateFade"));

        // A negative length leaves the first line shown and never hides it.
        if (length < 0)
        {
            yield break;
        }

        yield return new WaitForSeconds(CalculateAnimLength(mainLbl.text, length));

        while (content.Count > 0)
        {
            //swap texts
            var newString = content[0];
            mainLbl.text = newString;
            content.RemoveAt(0);

            yield return new WaitForSeconds(CalculateAnimLength(newString, length));
        }

        Hide();
    }

    private void Hide()
    {
        iTween.ValueTo(gameObject, iTween.Hash("time", animLength, "from", curFade, "to", 0f, "onupdate", "OnUpdateFade"));
    }

    private void OnUpdateFade(float val)
    {
        curFade = val;
        Refresh();
    }

    private void Refresh()
    {
        mainGrp.alpha = curFade;
    }
}
