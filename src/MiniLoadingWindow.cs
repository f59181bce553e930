/// <summary>
/// Loading overlay that runs the HTTP request given in its params and closes itself once the
/// request coroutine ends, animating a dotted label in the meantime.
/// </summary>
public class MiniLoadingWindowParams : MiroRix.UI.WindowParams
{
    public BestHTTP.HTTPRequest httpRequest;
}

public class MiniLoadingWindow : DoomstarWindow
{
    public UnityEngine.UI.Text loadingLbl;

    private int loadingCount = 0;
    private MiniLoadingWindowParams param;

    protected override System.Collections.IEnumerator ProcessOpen(MiroRix.UI.WindowParams parameters)
    {
        param = parameters as MiniLoadingWindowParams;
        StartCoroutine(UpdateText());

        return base.ProcessOpen(parameters);
    }

	public override void ShowWindow()
	{
		base.ShowWindow();
        StartCoroutine(MakeRequest());
	}

    System.Collections.IEnumerator UpdateText()
    {
        while(true)
        {
            loadingCount++;
            string text = string.Empty;
            // Each side gets loadingCount mod 4 dots, so a count of 1 gives .Loading., 3 gives
            // ...Loading... and 4 gives plain Loading.
            for(int i = 0; i < loadingCount % 4; i++)
            {
                text += ".";
            }

            text += "Loading";

            for (int i = 0; i < loadingCount % 4; i++)
            {
                text += ".";
            }

            loadingLbl.text = text;

            yield return new UnityEngine.WaitForSeconds(1.0f);
        }
    }
    System.Collections.IEnumerator MakeRequest()
    {
        // Waits briefly before sending. param must already have been set by ProcessOpen.
        yield return new UnityEngine.WaitForSeconds(0.5f);

        yield return StartCoroutine(param.httpRequest.Send());

        CloseSelf();
    }
}
