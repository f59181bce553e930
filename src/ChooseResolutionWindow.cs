/*
 * Lists every screen resolution as a pooled ResolutionRow taken from AssetsManager and passes the
 * clicked one to the caller's ChooseResolutionFunc before closing. Rows are reset when drawing
 * starts and again when the window is destroyed, which returns them to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using System;

/// <summary>
/// Params for setting a resolution.
/// </summary>
public class ChooseResolutionWindowParams : DoomstarWindowParams
{
    /// <summary>
    /// Optional; when null, picking a row only closes the window.
    /// </summary>
    public Action<Resolution> ChooseResolutionFunc;
}

/// <summary>
/// Window to choose a resolution.
/// </summary>
public class ChooseResolutionWindow : DoomstarWindow
{
    public Button backBtn;

    [Header("Resolution Rows")]
    public GameObject scrollView;
    public Transform resolutionRowHolder;

    private ChooseResolutionWindowParams param;
    
    List<ResolutionRow> currentResolutionRows = new List<ResolutionRow>();

    /// <summary>
    /// Draw all current resolutions.
    /// </summary>
    private void DrawResolutions()
    {
        // Resetting first returns rows from any earlier draw before they are reused below.
        AssetsManager.instance.ResetExistingResolutionRows();

        Resolution[] resolutions = Screen.resolutions;
        int len = resolutions.Length;
        // Needs at least as many pooled rows as Screen.resolutions has entries, since row i shows
        // resolution i. The walk runs backwards, so the last resolution is parented first.
        for (int i = len - 1; i >= 0; i--)
        {
            ResolutionRow row = AssetsManager.instance.existingResolutionRows[i];
            row.transform.SetParent(resolutionRowHolder);
            // SetParent keeps world scale by default, so the local scale is reset to stay at 1
            // under the holder.
            row.transform.localScale = Vector3.one;
            row.Init(resolutions[i]);
            row.onClick += SelectResolution;
        }
    }

    /// <summary>
    /// Use callback on resolution and close.
    /// </summary>
    /// <param name="resolution"></param>
    private void SelectResolution(Resolution resolution)
    {
        // Closing happens whether or not a callback was supplied.
        if (param.ChooseResolutionFunc != null)
        {
            param.ChooseResolutionFunc(resolution);
        }
        CloseSelf();
    }

    public override void FinaliseDestroy()
    {
        AssetsManager.instance.ResetExistingResolutionRows();
        base.FinaliseDestroy();
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        param = parameters as ChooseResolutionWindowParams;
        DrawResolutions();
        return base.ProcessOpen(parameters);
    }

    public void ClickBack()
    {
        CloseSelf();
    }
}
