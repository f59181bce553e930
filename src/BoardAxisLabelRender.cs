using TMPro;
using UnityEngine;

/// <summary>
/// A column letter or row number beside the board.
/// </summary>
public class BoardAxisLabelRender : MonoBehaviour
{
    public TMP_Text labelLbl;

    public void Init(string label)
    {
        labelLbl.text = label;
    }
}
