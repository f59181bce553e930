/// <summary>
/// Holds references for a public join button and a private code input and button; Enable only runs
/// the base setup.
/// </summary>
public class MultiplayerJoinGameWindow : DoomstarWindow
{
    [UnityEngine.HeaderAttribute("Public Game")]
    public UnityEngine.UI.Button joinPublicBtn;
    [UnityEngine.HeaderAttribute("Private Game")]
    public UnityEngine.UI.InputField privateCodeIpt;
    public UnityEngine.UI.Button joinPrivateBtn;


    Game.Mode currentMode = Game.Mode.INTRO;

    protected override void Enable()
    {
        base.Enable();
    }

}
