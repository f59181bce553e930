/// <summary>
/// Logs a user in with the typed username and password, triggered by a button or the Return key.
/// Login starts disabled and is enabled when the window is shown. DoLogin disables it again and
/// sends the request through a MiniLoadingWindow overlay, whose close callback reads the stored
/// response. Success sets the poll interval, stores the user's session and opens the multiplayer
/// menu. Failure shows an alert whose close re-enables login.
/// </summary>
public class MultiplayerLoginWindow : DoomstarWindow
{
    public UnityEngine.UI.Button closeBtn;
    public TMPro.TMP_InputField usernameIpt;
    public TMPro.TMP_InputField passwordIpt;
    public UnityEngine.UI.Button loginBtn;
    public UnityEngine.UI.Button registerBtn;

    private ServerResponse storedServerResponse;
    /// <summary>
    /// Blocks repeated submits. It is false from each attempt until a failure alert closes or the
    /// window is shown again.
    /// </summary>
    private bool isLoginEnabled = false;

    protected override void Enable()
    {
        base.Enable();
        closeBtn.onClick.AddListener(DoClose);
        loginBtn.onClick.AddListener(DoLogin);
        registerBtn.onClick.AddListener(DoRegister);
    }

    protected override void Disable()
    {
        base.Disable();
        closeBtn.onClick.RemoveListener(DoClose);
        loginBtn.onClick.RemoveListener(DoLogin);
        registerBtn.onClick.RemoveListener(DoRegister);
    }

    private void DoClose()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<MainMenuWindow>();
    }

    private void DoRegister()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<MultiplayerRegisterWindow>();
    }

    private void DoLogin()
    {
        if (isLoginEnabled == false)
        {
            return;
        }

        isLoginEnabled = false;

        BestHTTP.HTTPRequest httpRequest = ServerManager.Login(usernameIpt.text, passwordIpt.text, (ServerResponse serverResponse) =>
        {
            storedServerResponse = serverResponse;
        });

        MiroRix.UI.WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams
        {
            httpRequest = httpRequest,
            closeFunc = new System.Action(() =>
            {
                if (storedServerResponse.isSuccess)
                {
                    ServerManager.instance.SetPollInterval(storedServerResponse.json.GetInt("poll_game"));
                    // A missing username or sessionHash falls back to an empty string, and a
                    // missing user_id falls back to -1. The typed username and password are passed
                    // alongside.
                    DoomstarUser.me.Login(usernameIpt.text, storedServerResponse.json.GetString("username", string.Empty), passwordIpt.text, storedServerResponse.json.GetInt("user_id", -1), storedServerResponse.json.GetString("sessionHash", string.Empty));
                    MiroRix.UI.WindowManager.instance.OpenWindow<MultiplayerMenuWindow>();
                }
                else
                {
                    MiroRix.UI.WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "LOGIN ERROR", message = storedServerResponse.message, closeFunc = EnableLogin });
                }
            })
        });
    }

    private void EnableLogin()
    {
        isLoginEnabled = true;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        EnableLogin();
    }

    private void Update()
    {
        // Return triggers login on key release; the isLoginEnabled check drops presses made during
        // a pending attempt.
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return))
        {
            DoLogin();
        }
    }
}
