/*
 * Options hub whose buttons open the feedback, credits, visual and audio windows. Close either
 * removes this window in a game or goes to the main menu. Listeners are added in Enable and
 * removed in Disable in matching pairs. Each open sets the version label and shows the achievement
 * reset button only in Development builds.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsWindow : DoomstarWindow
{
	public Button closeBtn;

	public Button feedbackBtn;
	public Button creditsBtn;
	public Button visualOptionsBtn;
	public Button audioOptionsBtn;
	public Button helpBtn;

	public Button resetAchievementsBtn;

	public TMP_Text versionLbl;

	protected override void Enable()
	{
		base.Enable();

		closeBtn.onClick.AddListener(DoClose);

		feedbackBtn.onClick.AddListener(OpenFeedback);
		creditsBtn.onClick.AddListener(OpenCredits);
		visualOptionsBtn.onClick.AddListener(OpenVisualOptions);
		audioOptionsBtn.onClick.AddListener(OpenAudioOptions);

		resetAchievementsBtn.onClick.AddListener(DoResetAchievements);
	}

	protected override void Disable()
	{
		base.Disable();

		closeBtn.onClick.RemoveListener(DoClose);

		feedbackBtn.onClick.RemoveListener(OpenFeedback);
		creditsBtn.onClick.RemoveListener(OpenCredits);
		visualOptionsBtn.onClick.RemoveListener(OpenVisualOptions);
		audioOptionsBtn.onClick.RemoveListener(OpenAudioOptions);

		resetAchievementsBtn.onClick.RemoveListener(DoResetAchievements);
	}

	/// <summary>
	/// In a game, closing only removes this window; from the menus, the main menu window is opened
	/// instead.
	/// </summary>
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

	private void OpenFeedback()
	{
		WindowManager.instance.OpenWindow<FeedbackWindow>();
	}

	private void OpenCredits()
	{
		WindowManager.instance.OpenWindow<CreditsWindow>();
	}

	private void OpenVisualOptions()
	{
		WindowManager.instance.OpenWindow<VisualSettingsWindow>();
	}

	private void OpenAudioOptions()
	{
		WindowManager.instance.OpenWindow<AudioSettingsWindow>();
	}

	/// <summary>
	/// Clears achievements with no confirmation step; the button is visible only when ProcessOpen
	/// finds a Development build.
	/// </summary>
	private void DoResetAchievements()
	{
		DoomstarAchievements.ClearAchievements();
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		resetAchievementsBtn.gameObject.SetActive(ResourceSingleton<DoomstarSettings>.Instance.buildType == DoomstarSettings.BuildType.Development);
		versionLbl.text = ResourceSingleton<DoomstarSettings>.Instance.version;
		return base.ProcessOpen(parameters);
	}
}
