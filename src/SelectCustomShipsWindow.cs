/*
 * Window opened with a SelectCustomShipsWindowParams; it keeps the passed game settings and wires
 * its confirm and back buttons while enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using System.Collections.Generic;

public class SelectCustomShipsWindowParams : WindowParams
{
    public GameSettings gameSettings;
}

public class SelectCustomShipsWindow : DoomstarWindow
{
    public Button confirmBtn;
    public Button backBtn;
    private GameSettings gameSettings;

    protected override void Enable()
    {
        base.Enable();
        confirmBtn.onClick.AddListener(DoConfirm);
        backBtn.onClick.AddListener(DoBack);
    }

    /// <summary>
    /// Removing the same listeners that Enable added keeps repeated enable cycles from registering
    /// each handler twice.
    /// </summary>
    protected override void Disable()
    {
        base.Disable();
        confirmBtn.onClick.RemoveListener(DoConfirm);
        backBtn.onClick.RemoveListener(DoBack);
    }

    void DoConfirm()
    {
    }

    void DoBack()
    {
        CloseSelf();
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        // The as cast gives null for any other params type, so the field access throws; callers
        // must pass SelectCustomShipsWindowParams.
        gameSettings = (parameters as SelectCustomShipsWindowParams).gameSettings;
        return base.ProcessOpen(parameters);
    }
}
