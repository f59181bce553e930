/*
 * Lets the player pick intro or full mode for a GameSettings passed in through
 * MultiplayerTypeWindowParams. Each button writes its choice into that object and closes the
 * window, so the opener reads the result from that same object once the window has closed.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultiplayerTypeWindowParams : WindowParams
{
	public GameSettings gameSettings;
}

public class MultiplayerTypeWindow : DoomstarWindow
{

	public Button introBtn;
	public Button fullBtn;

	public Button backBtn;

	private MultiplayerTypeWindowParams param;

	protected override void Enable()
	{
		base.Enable();

		introBtn.onClick.AddListener(DoIntro);
		fullBtn.onClick.AddListener(DoFull);

		backBtn.onClick.AddListener(DoBack);
	}

	protected override void Disable()
	{
		base.Disable();

		introBtn.onClick.RemoveListener(DoIntro);
		fullBtn.onClick.RemoveListener(DoFull);
		backBtn.onClick.RemoveListener(DoBack);
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		param = parameters as MultiplayerTypeWindowParams;
		return base.ProcessOpen(parameters);
	}

	private void DoIntro()
	{
		param.gameSettings.mode = Game.Mode.INTRO;
		CloseSelf();
	}

	private void DoFull()
	{
		param.gameSettings.mode = Game.Mode.FULL;
		CloseSelf();
	}

	private void DoBack()
	{
		// Back leaves the mode unchanged and marks the settings as cancelled so the opener can
		// tell no choice was made.
		param.gameSettings.isCancelled = true;
		CloseSelf();
	}
}
