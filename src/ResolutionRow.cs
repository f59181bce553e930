using UnityEngine;
using TMPro;
using System;

/// <summary>
/// Representation of a resolution in the choose resolution window.
/// </summary>
public class ResolutionRow : MonoBehaviour
{
    public TMP_Text mainLbl;

    /// <summary>
    /// Related resolution.
    /// </summary>
    public Resolution resolution { get; private set; }

    /// <summary>
    /// Callback for user clicking.
    /// </summary>
    public event Action<Resolution> onClick;

    /// <summary>
    /// Setup
    /// </summary>
    /// <param name="resolution"></param>
    public void Init(Resolution resolution)
    {
        // Stores the resolution before Refresh so the label reads the new width and height, then
        // shows the row, since pooled rows may be inactive.
        this.resolution = resolution;
        Refresh();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Update texts and state.
    /// </summary>
    public void Refresh()
    { 
        mainLbl.text = resolution.width + "x" + resolution.height;
    }

    /// <summary>
    /// Extinguish callback references, to prevent calling old setup.
    /// </summary>
    public void Reset()
    {
        // Rows are reused across openings, so handlers from an earlier window must be dropped
        // before new ones are added.
        onClick = null;
    }

    /// <summary>
    /// Respond to user clicking.
    /// </summary>
    public void Click()
    {
        // Does nothing when no handler is attached, for example after Reset.
        if (onClick != null)
        {
            onClick(resolution);
        }
    }
}
