/*
 * Sign-up form whose register button, Return key (through Update) and DoSubmitForm all call
 * DoRegister. DoRegister is gated by isRegisterEnabled, which it clears as each request starts, so
 * repeated presses send only one request. ShowWindow and dismissing the failure alert set the flag
 * again. The request callback stores the response, and the loading overlay's closeFunc reads it
 * once the request is done.
 */
using BestHTTP;
using UnityEngine;
using MiroRix.UI;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class MultiplayerRegisterWindow : DoomstarWindow
{
	public Button backBtn;

	public TMP_InputField usernameIpt;
	public TMP_InputField emailIpt;
	public TMP_InputField passwordIpt;
	public Button registerBtn;
	public Button loginBtn;

	private ServerResponse storedServerResponse;

	/// <summary>
	/// Stays false until ShowWindow runs, so Return or the button does nothing before the window is
	/// shown.
	/// </summary>
	private bool isRegisterEnabled;

	protected override void Enable()
	{
		base.Enable();
		backBtn.onClick.AddListener(DoBack);

		registerBtn.onClick.AddListener(DoRegister);
		loginBtn.onClick.AddListener(DoLogin);
	}

	protected override void Disable()
	{
		base.Disable();
		backBtn.onClick.RemoveListener(DoBack);

		registerBtn.onClick.RemoveListener(DoRegister);
		loginBtn.onClick.RemoveListener(DoLogin);
	}

	private void DoSubmitForm(string action)
	{
		DoRegister();
	}

	private void DoBack()
	{
		WindowManager.instance.OpenWindow<MainMenuWindow>();
	}

	private void DoRegister()
	{
		if (!isRegisterEnabled)
		{
			return;
		}

		isRegisterEnabled = false;

		HTTPRequest req = ServerManager.Register(emailIpt.text, usernameIpt.text, passwordIpt.text, (serverResponse) => { storedServerResponse = serverResponse; });


		WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams()
		{
			httpRequest = req,
			closeFunc = () => {


				// On success the local user is registered with the typed fields plus the server's
				// user_id (default -1) and sessionHash (default empty), then the multiplayer menu
				// opens; the flag is left false.
				if (storedServerResponse.isSuccess)
				{

					DoomstarUser.me.Register(usernameIpt.text, emailIpt.text, passwordIpt.text, storedServerResponse.json.GetInt("user_id", -1), storedServerResponse.json.GetString("sessionHash", string.Empty));
					WindowManager.instance.OpenWindow<MultiplayerMenuWindow>();
				}
				else
				{
					
					WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams()
					{
						title = "SIGN UP ERROR",
						message = storedServerResponse.message,
						closeFunc = EnableRegister
					});
				}


			}
		});
	}

	private void DoLogin()
	{
		WindowManager.instance.OpenWindow<MultiplayerLoginWindow>();
	}

	private void EnableRegister()
	{
		isRegisterEnabled = true;
	}

	public override void ShowWindow()
	{
		base.ShowWindow();
		EnableRegister();
	}

	void Update()
	{
		// Return submits the sign-up form.
		if (Input.GetKeyUp(KeyCode.Return))
		{
			DoRegister();
		}
	}
}
