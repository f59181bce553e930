/*
 * Briefing screen for a Scenario passed through ScenarioBriefWindowParams. It shows the localized
 * title and briefing text and the avatar of the scenario's AI character. Start creates the
 * scenario's game once this window closes. Back closes the window in a game, or opens the
 * single-player menu outside one.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using MiroRix.UI;
using UnityEngine.UI;
using TMPro;

public class ScenarioBriefWindowParams : DoomstarWindowParams
{
	public Scenario scenario;

}

public class ScenarioBriefWindow : DoomstarWindow
{
	public TMP_Text titleLbl;
	public RawImage mainImage;
	public TMP_Text bodyLbl;

	public Button backBtn;
	public Button startGameBtn;

	private ScenarioBriefWindowParams param;

	protected override void Enable()
	{
		base.Enable();

		backBtn.onClick.AddListener(DoBack);
		startGameBtn.onClick.AddListener(DoGame);
	}

	protected override void Disable()
	{
		base.Disable();

		backBtn.onClick.RemoveListener(DoBack);
		startGameBtn.onClick.RemoveListener(DoGame);
	}

	private void DoBack()
	{
		if (SceneManager.instance.IsInGame())
		{
			CloseSelf();
		}
		else
		{
			WindowManager.instance.OpenWindow<SinglePlayerMenuWindow>();
		}
	}

	private void DoGame()
	{
		SetCloseFunc(() => SceneManager.instance.CreateGame(param.scenario.gameSettings));
		CloseSelf();
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		param = parameters as ScenarioBriefWindowParams;
		titleLbl.text = ScriptLocalization.Get(param.scenario.titleText);
		mainImage.texture = AssetsManager.instance.GetCharacterAvatar(param.scenario.gameSettings.ai.character);
		bodyLbl.text = ScriptLocalization.Get(param.scenario.briefingText);
		// In a game the start button is hidden, so the briefing can only be read and closed.
		startGameBtn.gameObject.SetActive(!SceneManager.instance.IsInGame());
		return base.ProcessOpen(parameters);
	}
}
