using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the extra graphics and a white label only while the toggle is on; when off the graphics
/// hide and the label turns gray.
/// </summary>
public class CustomUIToggle : MonoBehaviour {
    public Toggle toggle;
    public Text mainLbl;

    public GameObject[] toggleGraphics;

    private void Awake() {
        // Starts in the look of the toggle's own value; later changes arrive through the event.
        OnChange(toggle.isOn);
    }

    protected void OnEnable() {
        toggle.onValueChanged.AddListener(OnChange);
    }

    protected void OnDisable() {
        toggle.onValueChanged.RemoveListener(OnChange);
    }

    private void OnChange(bool isOn) {
        foreach (GameObject graphic in toggleGraphics) {
            graphic.SetActive(isOn);
        }
        mainLbl.color = isOn ? Color.white : Color.gray;
    }
}
