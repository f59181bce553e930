using System.Collections.Generic;
using UnityEngine;

public class OverlayUIManager : MonoBehaviour
{
	public static OverlayUIManager instance;

	[Header("Match Alerts")]
	public MatchAlert matchAlertPfb;
	public Transform matchAlertHolder;

	[Header("Dev Panel")]
	public DevPanel devPanel;

	List<MatchAlert> matchAlerts = new List<MatchAlert>();

	private void Awake() {
		instance = this;

		devPanel.gameObject.SetActive(false);

		InitMatchAlerts();
	}

	public void OnEnable() {
		DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated;
	}

	public void OnDisable() {
		DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated;
	}

	private void Me_onMultiplayerMatchesUpdated(List<MultiplayerGameInfo> matches, List<MultiplayerGameInfo> updatedGames) {
		RefreshAlerts(updatedGames);
	}

	private void InitMatchAlerts() {
		// Fixed pool of 10 alerts. Updated games beyond the tenth are never shown.
		for(int i = 0; i < 10; i++) {
			MatchAlert matchAlert = this.CustomInstantiate(matchAlertPfb, false);
			matchAlert.transform.SetParent(matchAlertHolder);
			matchAlert.transform.localScale = Vector3.one;

			matchAlerts.Add(matchAlert);
		}
	}

	/// <summary>
	/// An empty list hides every alert.
	/// </summary>
	private void RefreshAlerts(List<MultiplayerGameInfo> updatedGames) {
		for(int i = 0; i < matchAlerts.Count; i++) {
			MatchAlert matchAlert = matchAlerts[i];
			// Alert i shows updatedGames[i] unless it is the match already open. A skipped game
			// leaves its slot hidden instead of shifting later games up.
			if(i < updatedGames.Count && (SceneManager.instance.game == null || SceneManager.instance.game.multiplayerMatchId != updatedGames[i].id)) {
				matchAlert.gameObject.SetActive(true);
				matchAlert.Init(updatedGames[i]);
			} else {
				matchAlert.gameObject.SetActive(false);
			}
		}
	}

	public void ToggleDevPanel() {
		devPanel.gameObject.SetActive(!devPanel.gameObject.activeSelf);
	}
}
