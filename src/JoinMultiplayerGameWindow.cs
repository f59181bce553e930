/// <summary>
/// Joins a private multiplayer game using the password typed into the input, triggered by a button
/// click or the Return key. TryJoin builds the request, lets its callback store the response and
/// hands the request to a MiniLoadingWindow overlay. That overlay's close callback reads the stored
/// response and either loads the game or shows an alert.
/// </summary>
public class JoinMultiplayerGameWindow : DoomstarWindow
{
    public TMPro.TMP_InputField codeIpt;

    private ServerResponse storedServerResponse;

    /// <summary>
    /// True from the start of a request until the loading overlay's close callback runs, so
    /// repeated submits in between are ignored.
    /// </summary>
    private bool isJoining;

    private void TryJoin()
    {
        if (isJoining)
        {
            return;
        }

        string code = codeIpt.text.Trim();
        UnityEngine.Debug.Log("code length:" + code.Length);
        // The input is trimmed first, so whitespace-only text also counts as empty.
        if(code.Length == 0)
        {
            MiroRix.UI.WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "HOLD UP", message = "You need to enter a password!" });
            return;
        }

        isJoining = true;
        BestHTTP.HTTPRequest httpRequest = ServerManager.JoinPrivateGame(DoomstarUser.me.id, code, (ServerResponse serverResponse) =>
        {
            storedServerResponse = serverResponse;
        });

        MiroRix.UI.WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams
        {
            httpRequest = httpRequest,
            closeFunc = new System.Action(() =>
            {
                isJoining = false;
                // Relies on the request callback having set storedServerResponse, since
                // MiniLoadingWindow only closes after the request coroutine ends.
                if (storedServerResponse.isSuccess)
                {
                    SetCloseFunc(() =>
                    {
                        SceneManager.instance.LoadGame(storedServerResponse.json.GetJson("data"));
                    });
                    CloseSelf();
                }
                else
                {
                    MiroRix.UI.WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "COULDN'T JOIN GAME", message = storedServerResponse.message });
                }
            })
        });
    }

	/// <summary>
	/// Return submits too, on each key release; a press while a request is pending does nothing.
	/// </summary>
	private void Update()
    {
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return))
        {
            TryJoin();
        }
    }

    public void ClickClose()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<MultiplayerMenuWindow>();
    }

    public void ClickJoin()
    {
        TryJoin();
    }
}
