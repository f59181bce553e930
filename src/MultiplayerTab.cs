using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MultiplayerTab : MonoBehaviour
{
	public CanvasGroup canvasGrp;
	public Button mainBtn;
	public TMP_Text mainLbl;

	public Image numberBackground;
	public TMP_Text numberLbl;

	bool isOn;
	int numGames;

	/// <summary>
	/// The selected tab is non-interactive and fully opaque. Unselected tabs drop to 0.4 alpha.
	/// </summary>
	public void UpdateSelected(bool isOn, int numGames) {
		this.isOn = isOn;
		this.numGames = numGames;
		mainBtn.interactable = !isOn;

		Refresh();
	}

	private void Refresh() {
		canvasGrp.alpha = isOn ? 1f : 0.4f;

		numberLbl.text = numGames.ToString();
	}
}
