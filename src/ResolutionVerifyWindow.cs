/*
 * Tries a new screen resolution and reverts it after a ten-second countdown unless the player
 * keeps it. ProcessOpen records the current width, height and full-screen flag before applying the
 * new mode, then starts RevertCo. ProcessClose stops that coroutine. Revert restores the recorded
 * values and opens the visual settings window, while Keep opens the options window.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;

public class ResolutionVerifyWindowParams : DoomstarWindowParams
{
	public Resolution newResolution;
	public bool isFullScreen;
}

public class ResolutionVerifyWindow : DoomstarWindow
{

	public TMPro.TMP_Text revertingLbl;

	private ResolutionVerifyWindowParams param;

	private Coroutine revertCo;

	Resolution previousResolution;
	bool previousIsFullScreen;

	private void DoClose()
	{
		if (SceneManager.instance.IsInGame())
		{
			CloseSelf();
		}
		else
		{
			WindowManager.instance.OpenWindow<MainMenuWindow>();
		}
	}

	private IEnumerator RevertCo()
	{	
		// Counts from 10 down to 1 at one second each, so Revert runs about ten seconds after
		// opening; the label shows each remaining count.
		for (int i = 10; i > 0; i--)
		{
			revertingLbl.text = "Reverting in " + i + "...";
			yield return new WaitForSeconds(1f);
		}

		Revert();
		yield break;
	}

	void Revert()
	{
		Screen.SetResolution(previousResolution.width, previousResolution.height, previousIsFullScreen);

		WindowManager.instance.OpenWindow<VisualSettingsWindow>();
	}

	protected override IEnumerator ProcessClose()
	{
		if (revertCo != null)
		{
			StopCoroutine(revertCo);
		}

		return base.ProcessClose();
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		param = parameters as ResolutionVerifyWindowParams;

		// Only width and height are stored in previousResolution; the full-screen flag is kept in
		// its own field.
		previousResolution = new Resolution() { width = Screen.width, height = Screen.height };
		previousIsFullScreen = Screen.fullScreen;
		Screen.SetResolution(param.newResolution.width, param.newResolution.height, param.isFullScreen);
		revertCo = StartCoroutine(RevertCo());

		return base.ProcessOpen(parameters);
	}

	public void ClickRevert()
	{
		Revert();
	}

	public void ClickKeep()
	{
		WindowManager.instance.OpenWindow<OptionsWindow>();
	}
}
