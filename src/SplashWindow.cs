using System.Collections;
using UnityEngine;
using BestHTTP;
using MiroRix.UI;
using UnityEngine.UI;

public class SplashWindow : DoomstarWindow
{
    public CanvasGroup loadingGrp;

    private Coroutine loadingCo;
    private float SPLASH_LENGTH = 1.1f;

    class ItchVersionResponse
    {
        public string[] errors;
        public string latest;
    }

    protected override void Awake ()
    {
        loadingGrp.gameObject.SetActive(false);
        animationLength = 0.8f;

        #if UNITY_CLOUD_BUILD
        DoomstarSettings.Instance.buildType = DoomstarSettings.BuildType.Production;
        #endif

        base.Awake();
	}

	protected override void OnOpenComplete ()
	{
		base.OnOpenComplete();

        Destroy(CameraManager.instance.whiteCamera.gameObject);

        AssetsManager.instance.CreateCache();
        
        StartCoroutine(ShowSplashCo());
        loadingCo = StartCoroutine(ShowLoadingBarCo());
    }

	protected override IEnumerator ProcessOpen (WindowParams parameters)
	{
		return base.ProcessOpen(parameters);
	}

    private IEnumerator ShowLoadingBarCo ()
    {
        yield return new WaitForSeconds(3f);
        loadingGrp.gameObject.SetActive(true);
        loadingGrp.alpha = 0f;


        iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "onupdate", "OnUpdateLoadingFade"));

    }

    private void OnUpdateLoadingFade (float val)
    {
        loadingGrp.alpha = val;
    }

	public override void FinaliseDestroy ()
	{
		if(loadingCo != null)
			StopCoroutine(loadingCo);
		base.FinaliseDestroy();

	}

	private IEnumerator ShowSplashCo ()
	{
		yield return StartCoroutine(DoomstarUser.LoadLocalPlayerCo());
        
        float startTime = Time.time;
        if (Application.internetReachability != NetworkReachability.NotReachable) {

            #if UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX
            if (DoomstarSettings.Instance.platformType == DoomstarSettings.PlatformType.Itch && DoomstarSettings.Instance.buildType == DoomstarSettings.BuildType.Production)
            {
                var www = new WWW("https://itch.io/api/1/x/wharf/latest?target=mivebex/doomstar&channel_name=" + DoomstarSettings.Instance.myItchChannel);

                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    ItchVersionResponse serverResponse = JsonUtility.FromJson<ItchVersionResponse>(www.text);
                    if (serverResponse.errors == null && DoomstarSettings.Instance.version != serverResponse.latest)
                    {
                        DoomstarSettings.Instance.isUpdateAvailable = true;
                    }
                }
            }
            #endif

            if (DoomstarUser.me.IsLoggedIn())
            {
                if(DoomstarUser.me.IsSteamUser())
                {
                    var steamId = DoomstarUser.me.steamId;
                    var steamLoginRequest = ServerManager.LoginSteam(steamId.m_SteamID.ToString(), DoomstarUser.me.name, (ServerResponse response) => {
                        if (response.isSuccess)
                        {
                            bool success = response.json.GetBool("success", false);
                            if (success)
                            {
                                ServerManager.instance.SetPollInterval(response.json.GetInt("poll_game"));
                                DoomstarUser.me.LoginSteam(response.json.GetInt("user_id"));
                            }
                        }
                    });
                    yield return StartCoroutine(steamLoginRequest.Send());
                }

                var request = DoomstarUser.me.RefreshAllGames(false);
                yield return StartCoroutine(request.Send());

                float elapsed = Time.time - startTime;
                if (elapsed < SPLASH_LENGTH)
                {
                    yield return new WaitForSeconds(SPLASH_LENGTH - elapsed);
                }
            }
            else
            {
                yield return new WaitForSeconds(SPLASH_LENGTH);
            }
        }
        else
        {
            yield return new WaitForSeconds(SPLASH_LENGTH);
        }
        AudioManager.instance.UpdateMainSoundtrack(AudioManager.Mode.MainMenu, AI.Character.Admiral);
        SetCloseFunc ( delegate {
            if (DoomstarUser.me.preloadedSessionId.Length > 0) {
                SceneManager.instance.EnterGame(DoomstarUser.me.preloadedSessionId);
            } else {
                WindowManager.instance.OpenWindow<MainMenuWindow>();
            }
        });
		CloseSelf();
	}
}
