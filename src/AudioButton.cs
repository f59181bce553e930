/*
 * Plays the shared "UI_Click" sound each time the Button on this GameObject is clicked while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioButton : MonoBehaviour
{
    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps one listener through repeated enable
    /// and disable cycles.
    /// </summary>
    private void OnEnable()
    {
        button.onClick.AddListener(DoClick);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(DoClick);
    }

    private void DoClick()
    {
        AudioManager.instance.PlayOneShotById("UI_Click");
    }
}
