/*
 * Shows an alert whose title and message come from AlertWindowParams when the window opens, and
 * closes itself when its close button is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Params for alert window.
/// </summary>
public class AlertWindowParams : MiroRix.UI.WindowParams
{
    public string title = string.Empty;
    public string message = string.Empty;
}

/// <summary>
/// Window that shows an alert with custom message.
/// </summary>
public class AlertWindow : DoomstarWindow
{
    public Button closeBtn;
    public TMP_Text titleLbl;
    public TMP_Text messageLbl;

    protected override void Enable()
    {
        base.Enable();
        // The listener is added on enable and removed on disable, so re-enabling the window never
        // stacks a second CloseSelf handler.
        closeBtn.onClick.AddListener(CloseSelf);
    }

    protected override void Disable()
    {
        base.Disable();
        closeBtn.onClick.RemoveListener(CloseSelf);
    }

    protected override IEnumerator ProcessOpen(MiroRix.UI.WindowParams parameters)
    {
        AlertWindowParams newParams = parameters as AlertWindowParams;
        // Parameters must be AlertWindowParams. The title is shown upper-cased and the message
        // exactly as given.
        titleLbl.text = newParams.title.ToUpper();
        messageLbl.text = newParams.message;
        return base.ProcessOpen(parameters);
    }
}
