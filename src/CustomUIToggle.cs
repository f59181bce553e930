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
        // Starts in the off look whatever the toggle's own value is, so it matches only after the
        // first change event.
        OnChange(false);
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
