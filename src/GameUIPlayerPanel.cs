using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using TMPro;

public class GameUIPlayerPanel : MonoBehaviour {

	public TMP_Text nameLbl;
	public RawImage mainImage;
	public Button shipsBtn;
	public GameObject onlineIcn;
	public GameObject offlineIcn;

	public ChatBox chatBox;

	Game game;
	Player player;

	public void OpenShips() {
		WindowManager.instance.OpenWindowOverlay<GamePlayerShipsWindow>(new GamePlayerShipsWindowParams() {
			player = this.player
		});
	}

	/// <summary>
	/// Listens only while enabled. Events raised while disabled are missed, and Init reads the
	/// online state directly.
	/// </summary>
	private void OnEnable() {
		DoomstarUser.onAvatarLoaded += DoomstarUser_onAvatarLoaded;
		DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated;
	}

	private void OnDisable() {
		DoomstarUser.onAvatarLoaded -= DoomstarUser_onAvatarLoaded;
		DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated;
	}

	/// <summary>
	/// Reacts only to the medium avatar of this panel's own Steam player.
	/// </summary>
	private void DoomstarUser_onAvatarLoaded(DoomstarUser.AvatarSize avatarSize, ulong steamUId, Texture2D texture) {
		if(player != null && player.IsSteamUser()) {
			if(player.doomstarUser.steamId.m_SteamID == steamUId && avatarSize == DoomstarUser.AvatarSize.MEDIUM) {
				// Loaded steam avatar
				mainImage.gameObject.SetActive(true);
				mainImage.texture = texture;

				// Steam avatars are shown flipped on Y, the same as in Init.
				mainImage.rectTransform.localScale = new Vector3(1f, -1f, 1f);
			}
		}
	}
	
	private void Me_onMultiplayerMatchesUpdated(List<MultiplayerGameInfo> allGames, List<MultiplayerGameInfo> updatedGames) {
		if(game == null || game.settings.type != Game.Type.MULTIPLAYER) {
			return;
		}

		// Scans from the end, so if an id appears twice, the later entry wins.
		for(int i = allGames.Count - 1; i >= 0; i--) {
			MultiplayerGameInfo matchInfo = allGames[i];
			if(matchInfo.id == game.multiplayerMatchId) {
				RefreshOnline(matchInfo);
				break;
			}
		}
	}

	public void Init(Game game, Player player) {
		// A null player or negative id leaves the panel untouched, keeping any earlier game and
		// player.
		if(player == null || player.id < 0) {
			return;
		}

		this.game = game;
		this.player = player;

		nameLbl.text = (Player.me == player && player.id == 1 ? string.Empty : string.Empty) + player.name + (Player.me == player && player.id == 0 ? string.Empty : string.Empty);

		mainImage.gameObject.SetActive(true);
		mainImage.texture = player.GetAvatarTexture();

		mainImage.rectTransform.localScale = player.IsSteamUser() ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f);

		// The image stays hidden until onAvatarLoaded supplies a texture.
		if(mainImage.texture == null) {
			// Steam user. Wait for avatar to load.
			mainImage.gameObject.SetActive(false);
		}

		if(game.settings.type == Game.Type.MULTIPLAYER) {
			MultiplayerGameInfo matchInfo = DoomstarUser.me.multiplayerGames.Find(_match => _match.id == game.multiplayerMatchId);
			if(matchInfo != null) {
				RefreshOnline(matchInfo);
			}
		} else {
			// Offline or AI
			onlineIcn.SetActive(false);
			offlineIcn.SetActive(false);
		}
	}

	/// <summary>
	/// If the user matches neither player id, the icons keep their previous state.
	/// </summary>
	private void RefreshOnline(MultiplayerGameInfo multiplayerGameInfo) { 
		if(player.doomstarUser.id == multiplayerGameInfo.player1Id) {
			onlineIcn.SetActive(multiplayerGameInfo.player1Online);
			offlineIcn.SetActive(!multiplayerGameInfo.player1Online);
		} else if(player.doomstarUser.id == multiplayerGameInfo.player2Id) {
			onlineIcn.SetActive(multiplayerGameInfo.player2Online);
			offlineIcn.SetActive(!multiplayerGameInfo.player2Online);
		}
	}
}
