/*
 * Shows a character's avatar with a locked overlay when the character is not unlocked, and marks
 * the selected panel by disabling its button.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using static AI;

public class ScenarioPanel : MonoBehaviour
{
    public Button button;
    public RawImage mainImage;
    public GameObject lockedInfo;

    public Character character { get; private set; }

    public void Init(Character character, bool isUnlocked = true)
    {
        this.character = character;
        mainImage.texture = AssetsManager.instance.GetCharacterAvatar(character);
        lockedInfo.SetActive(!isUnlocked);
    }

    public void UpdateSelected(bool isSelected)
    {
        button.interactable = !isSelected;
        // Removing the transition while selected keeps Unity's disabled colour tint from greying
        // out the chosen panel.
        button.transition = isSelected? Selectable.Transition.None : Selectable.Transition.ColorTint;
    }
}
