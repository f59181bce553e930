/*
 * Exposes a public Click that plays the shared "UI_Click" sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioToggle : MonoBehaviour
{
    public void Click()
    {
        AudioManager.instance.PlayOneShotById("UI_Click");
    }
}
