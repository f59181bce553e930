/*
 * Shows the name, attack strength and description of the BoardEntity passed in
 * BoardEntityInfoWindowParams, filling the labels once when the window opens. The close button is
 * wired on enable and unwired on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;

/// <summary>
/// Params for board entity info window.
/// </summary>
public class BoardEntityInfoWindowParams : WindowParams
{
    public BoardEntity boardEntity;
}

/// <summary>
/// Window to show information about a board entity.
/// </summary>
public class BoardEntityInfoWindow : DoomstarWindow
{
    public Button closeBtn;
    public Text titleLbl;
    public Text strengthLbl;
    public Text bodyLbl;

    /// <summary>
    /// Holds the last opened parameters, so the entity stays reachable after ProcessOpen returns.
    /// </summary>
    private BoardEntityInfoWindowParams param;

    protected override void Enable()
    {
        base.Enable();
        closeBtn.onClick.AddListener(DoClose);
    }

    protected override void Disable()
    {
        base.Disable();
        closeBtn.onClick.RemoveListener(DoClose);
    }

    private void DoClose()
    {
        CloseSelf();
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        param = parameters as BoardEntityInfoWindowParams;
        titleLbl.text = param.boardEntity.GetName();
        // Only the ATTACK power is shown; for example, an entity with attack power 3 reads
        // "STRENGTH: 3".
        strengthLbl.text = "STRENGTH: " + param.boardEntity.GetPower(BoardEntity.PowerType.ATTACK);
        bodyLbl.text = param.boardEntity.GetDescription();
        return base.ProcessOpen(parameters);
    }
}
