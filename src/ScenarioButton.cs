using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScenarioButton : MonoBehaviour
{
    public Button mainBtn;
    public GameObject disabledButton;
    public TMP_Text mainLbl;
    public GameObject doneIcn;
    public GameObject lockedIcn;
    public GameObject arrowIcn;

    public int index { get; private set; }

    public void Init(int index,bool isComplete,bool isUnlocked, bool isLast)
    {
        this.index = index;
        // Labels are one-based: index 0 shows as mission 1.
        mainLbl.text = I2.Loc.ScriptLocalization.Mission + " " + (index + 1);
        mainLbl.gameObject.SetActive(isUnlocked);
        mainBtn.gameObject.SetActive(isUnlocked);
        disabledButton.gameObject.SetActive(!isUnlocked);
        doneIcn.gameObject.SetActive(isComplete);
        lockedIcn.gameObject.SetActive(!isUnlocked);
        // The arrow leads to the next mission, so the last button has none.
        arrowIcn.gameObject.SetActive(!isLast);
        mainBtn.interactable = isUnlocked;
    }

    /// <summary>
    /// Selection controls only interactability here, as on the character panels: the selected button
    /// cannot be clicked again and the others stay clickable.
    /// </summary>
    public void UpdateSelected(bool isSelected)
    {
        mainBtn.interactable = !isSelected;
    }
}
