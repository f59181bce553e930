using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using TMPro;

/// <summary>
/// In-game HUD. Refresh runs every frame and recomputes which state roots, info panels and buttons
/// are visible from the current game state.
/// </summary>
public class GameUIManager : MonoBehaviour {

	public static GameUIManager instance;

	public GameObject gameSelectionUI;
	public GameObject gameWaitingForOpponentToJoinUI;
	public GameObject gameInProgressUI;
	public GameObject gameFinishedUI;

	public GameUIPlayerPanel player1Panel;
	public GameUIPlayerPanel player2Panel;

	public Button menuBtn;

	[Header("Selection")]
	public GameObject selectionShipInfo;
	public TMP_Text selectionInstructionLbl;
	public TMP_Text selectionShipTitleLbl;
	public TMP_Text selectionShipBodyLbl;
	public Button selectionShipInfoBtn;
	public Button useLastSelectionBtn;
	public Button randomisePlacementBtn;
	public Button startGameBtn;

	[Header("In Progress")]
	[Header("WaitingForOpponentToJoin")]
	public GameObject shipInfo;
	public TMP_Text shipInfoTitleLbl;
	public TMP_Text shipInfoBodyLbl;

	public GameObject turnInfo;
	public TMP_Text turnInfoTitleLbl;
	public TMP_Text turnInfoBodyLbl;

	public GameObject myTurnArrowOn;
	public GameObject myTurnArrowOff;
	public GameObject theirTurnArrowOn;
	public GameObject theirTurnArrowOff;

	public Button activateBtn;
	public Button retreatBtn;
	public Button revealBtn;
	public Button doneBtn;
	public Button replayLastMoveBtn;
	public Button finishedReplayLastMoveBtn;
	public Button revealEnemyFleetBtn;
	public Button unrevealEnemyFleetBtn;

	public Button closeShipInfoBtn;

	public Button aiConfirmBtn; // Confirm move if playing against AI
	public TextMeshProUGUI aiAggressionLbl;

	[Header("Finished")]
	public GameUIFinishedScenarioPanel finishedScenarioInfo;
	public GameUIFinishedSinglePlayerPanel finishedSinglePlayerInfo;
	public GameUIFinishedMultiplayerPanel finishedMultiplayerInfo;

	Game game;

	BoardEntity selectedBoardEntity;

	bool isDirty;

	bool isGameOverReveal;

	private void Awake() {
		instance = this;

		// The HUD starts hidden. Game_onStateChanged is the only place that shows it again, and
		// Update does not run until then.
		gameObject.SetActive(false);

		shipInfo.gameObject.SetActive(false);

		turnInfo.gameObject.SetActive(false);
		HideTurn();

		selectionShipInfoBtn.onClick.AddListener(() => {
			WindowManager.instance.OpenWindowOverlay<BoardEntityInfoWindow>(new BoardEntityInfoWindowParams() {
				boardEntity = selectedBoardEntity
			});
		});
		useLastSelectionBtn.onClick.AddListener(() => {
			game.board.UseLastSelection();
		});
		randomisePlacementBtn.onClick.AddListener(() => {
			game.board.RandomlyPlaceBoardEntities(Player.me);
		});
		startGameBtn.onClick.AddListener(() => {
			game.CompletePlacement();
		});

		// Hidden at once so it cannot be pressed again before the next Refresh. Clearing the
		// selection afterwards closes the ship info.
		activateBtn.onClick.AddListener(() => {
			activateBtn.gameObject.SetActive(false);
			game.ActivateBoardEntity(selectedBoardEntity);

			OnSelectedBoardEntity(null);
		});
		retreatBtn.onClick.AddListener(() => {
			retreatBtn.gameObject.SetActive(false);
			game.RetreatBoardEntity(selectedBoardEntity);

			OnSelectedBoardEntity(null);
		});
		revealBtn.onClick.AddListener(() => {
			revealBtn.gameObject.SetActive(false);
			game.RevealBoardEntityBySearcherPreMove(selectedBoardEntity);

			OnSelectedBoardEntity(null);
		});

		closeShipInfoBtn.onClick.AddListener(() => {
			OnSelectedBoardEntity(null);
		});

		doneBtn.onClick.AddListener(() => {
			CompleteTurnAction();
		});

		aiConfirmBtn.onClick.AddListener(() => {
			AILogic.ConfirmMove();
		});
		replayLastMoveBtn.onClick.AddListener(() => {
			game.ReplayLastMove();
		});
		finishedReplayLastMoveBtn.onClick.AddListener(() => {
			game.ReplayLastMove();
		});
		revealEnemyFleetBtn.onClick.AddListener(() => {

			// Set before the loop so the next Refresh swaps this button for the unreveal button.
			isGameOverReveal = true;
			var enemyBoardEntities = Game.instance.board.GetBoardEntitiesByPlayer(Player.me.GetOpponent());
			for(int i = 0; i < enemyBoardEntities.Count; i++) {
				var enemyBoardEntity = enemyBoardEntities[i];
				enemyBoardEntity.GameOverReveal();

				// Changing the entity's reveal state does not redraw it, so each render's
				// visibility is updated explicitly.
				GameRender.instance.GetBoardEntityRenderByEntity(enemyBoardEntity).UpdateVisibility();
			}
		});
		unrevealEnemyFleetBtn.onClick.AddListener(() => {

			isGameOverReveal = false;
			var enemyBoardEntities = Game.instance.board.GetBoardEntitiesByPlayer(Player.me.GetOpponent());
			for(int i = 0; i < enemyBoardEntities.Count; i++) {
				var enemyBoardEntity = enemyBoardEntities[i];
				enemyBoardEntity.GameOverUnreveal();

				GameRender.instance.GetBoardEntityRenderByEntity(enemyBoardEntity).UpdateVisibility();
			}
		});

		menuBtn.onClick.AddListener(() => {
			WindowManager.instance.OpenWindowOverlay<GamePausedWindow>();
		});
	}

	private void Me_onMultiplayerMatchesUpdated(List<MultiplayerGameInfo> matches, List<MultiplayerGameInfo> updatedGames) {
	}

	/// <summary>
	/// Subscriptions made here are removed only in Uninit. Calling Init again without Uninit would
	/// make every handler fire twice.
	/// </summary>
	public void Init(Game game) {
		this.game = game;

		game.onStateChanged += Game_onStateChanged;
		game.onSubmitTurnAction += Game_onSubmitTurnAction;
		game.board.onMySelectionUpdated += Board_onMySelectionUpdated;

		// Assumes players holds at least two entries. A panel ignores a null player or one with a
		// negative id.
		player1Panel.Init(game, game.players[0]);
		player2Panel.Init(game, game.players[1]);

		activateBtn.gameObject.SetActive(false);
		retreatBtn.gameObject.SetActive(false);
		revealBtn.gameObject.SetActive(false);
		doneBtn.gameObject.SetActive(false);

		// Run both handlers once so the HUD matches the current state and selection without
		// waiting for an event.
		Game_onStateChanged(game.state);
		Board_onMySelectionUpdated();
	}

	public void Uninit() {
		game.onStateChanged -= Game_onStateChanged;
		game.onSubmitTurnAction -= Game_onSubmitTurnAction;
		game.board.onMySelectionUpdated -= Board_onMySelectionUpdated;

		player2Panel.chatBox.Reset();

		gameObject.SetActive(false);

		isGameOverReveal = false;
	}

	public void CompleteTurnAction() {
		game.SubmitTurnAction();

		isDirty = true;
	}
	private void Game_onSubmitTurnAction() {
		doneBtn.gameObject.SetActive(false);	
		OnSelectedBoardEntity(null);
	}

	private void Board_onMySelectionUpdated() {
		// The start button appears only when none of my selection entities are left unplaced.
		startGameBtn.gameObject.SetActive(Game.instance.board.GetUnplacedSelectionEntities(Player.me).Count == 0);

		// Deselect once every entity of the selected type is placed, so the info panel does not
		// keep showing a type with none left.
		if(selectedBoardEntity != null && Game.instance.board.GetUnplacedSelectionEntities(Player.me, selectedBoardEntity.type).Count == 0) {
			OnSelectedBoardEntity(null);
		}

		isDirty = true;
	}

	private void Game_onStateChanged(Game.State state) {
		gameObject.SetActive(true);

		// All four state roots are cleared first. WAITING_FOR_OPPONENT_TO_JOIN then turns none of
		// them back on.
		gameSelectionUI.SetActive(false);
		gameWaitingForOpponentToJoinUI.SetActive(false);
		gameInProgressUI.SetActive(false);
		gameFinishedUI.SetActive(false);

		// A panel is shown only for a non-null player with an id of 0 or more.
		player1Panel.gameObject.SetActive(game.players[0] != null && game.players[0].id >= 0);		
		player2Panel.gameObject.SetActive(game.players[1] != null && game.players[1].id >= 0);

		switch(state) {
			case Game.State.PLACEMENT: {
				gameSelectionUI.SetActive(true);
				selectionShipInfo.SetActive(false);
				startGameBtn.gameObject.SetActive(false);
				// The key depends on mode and board size, e.g. width 10 and length 12 end in
				// "_10x12". The button shows only if a non-empty saved selection exists for that
				// exact combination.
				useLastSelectionBtn.gameObject.SetActive(PlayerPrefs.GetString("myStartingEntities_" + Game.instance.settings.mode + "_" + Game.instance.settings.boardWidth + "x" + Game.instance.settings.boardLength, string.Empty).Length > 0);
				break;
			}
			case Game.State.WAITING_FOR_OPPONENT_TO_JOIN: {
				turnInfoTitleLbl.text = "Waiting for opponent";
				break;
			}
			case Game.State.IN_PROGRESS: {
				// Re-initialise player 2's panel on entering play, since Init may have seen that
				// player as null or with a negative id.
				if(game.players.Count > 1) {
					player2Panel.Init(game, game.players[1]);
				}
				gameInProgressUI.SetActive(true);
				break;
			}
			case Game.State.FINISHED: {
				finishedScenarioInfo.gameObject.SetActive(false);
				finishedSinglePlayerInfo.gameObject.SetActive(false);
				finishedMultiplayerInfo.gameObject.SetActive(false);
				// Only MULTIPLAYER and AI show a finished panel. For AI, a scenarioId above -1
				// means a scenario game.
				switch(game.settings.type) {
					case Game.Type.MULTIPLAYER: {
						finishedMultiplayerInfo.Activate(game);
						break;
					}
					case Game.Type.AI: {
						if(game.settings.scenarioId > -1) {
							finishedScenarioInfo.Activate(game);
						} else {
							finishedSinglePlayerInfo.Activate(game);
						}
						break;
					}
				}	
				gameFinishedUI.SetActive(true);
				break;
			} 
		}	

		isDirty = true;
	}

	public void OnSelectedBoardEntity(BoardEntity entity) {
		selectedBoardEntity = entity;		
		isDirty = true;
	}

	private void Update() {
		Refresh();
	}

	/// <summary>
	/// Every pass starts from hidden or false and each branch turns on what it needs. The button
	/// flags are applied together at the end.
	/// </summary>
	private void Refresh() {
		if( game == null ) {
			// Not initialised yet
			return;
		}

		isDirty = false;

		// These are hidden at the start of every pass, so the activeSelf checks below always pass
		// and the labels are rewritten each frame.
		shipInfo.SetActive(false);
		turnInfo.SetActive(false);
		bool isDoneBtnActive = false;
		bool isRetreatBtnActive = false;
		bool isActivateBtnActive = false;
		// revealBtn is set directly here and may be re-enabled in the enemy ship branch.
		// isRevealBtnActive drives revealEnemyFleetBtn, not this button.
		revealBtn.gameObject.SetActive(false);
		bool isReplayLastMoveBtnActive = false;
		bool isFinishedReplayLastMoveBtnActive = false;
		bool isRevealBtnActive = false;
		bool isUnrevealBtnActive = false;
		bool isMenuBtnActive = true;
		bool isAiConfirmBtnActive = false;

		switch(game.state) {
			case Game.State.PLACEMENT: {
				isMenuBtnActive = true;

				turnInfoTitleLbl.text = "Fleet deployment";

				selectionInstructionLbl.text = string.Empty;
				if(selectedBoardEntity != null) {
					selectionShipInfo.SetActive(true);
					selectionShipTitleLbl.text = selectedBoardEntity.GetName();
					selectionShipBodyLbl.text = selectedBoardEntity.GetDescription();
				} else {
					selectionShipInfo.SetActive(false);
					if(Game.instance.board.GetUnplacedSelectionEntities(Player.me).Count > 0) {
						selectionInstructionLbl.text = I2.Loc.ScriptLocalization.Get("Selection_Instructions");
					}
				}
				break;
			}
			case Game.State.WAITING_FOR_OPPONENT_TO_JOIN: {
				isMenuBtnActive = true;
				break;
			}
			case Game.State.IN_PROGRESS: {
				if(game.IsMyTurn()) {
					if(!game.isProcessingTurnAction) {
						if(selectedBoardEntity != null) {
							// Ship info and its buttons show only before a turn action has
							// content. Once one has content, only Done is offered.
							if(game.currentTurnAction == null || game.currentTurnAction.IsEmpty()) {
								if(!shipInfo.activeSelf) {
									shipInfo.SetActive(true);

									if(selectedBoardEntity.owner == Player.me) {
										// Adds "(Hidden)" to my own ship when the opponent cannot
										// see it.
										shipInfoTitleLbl.text = selectedBoardEntity.GetName() + (selectedBoardEntity.owner == Player.me && selectedBoardEntity.CanPlayerSee(Player.me.GetOpponent()) == false ? " <size=22>(Hidden)</size>" : string.Empty);
										shipInfoBodyLbl.text = selectedBoardEntity.GetDescription();
										if(Game.instance.CanBoardEntityRetreat(selectedBoardEntity)) {
											isRetreatBtnActive = true;
										}

										if(Game.instance.CanBoardEntityActivate(selectedBoardEntity)) {
											isActivateBtnActive = true;
										}
									} else {
										if(selectedBoardEntity.CanPlayerSee(Player.me) == false) {
											shipInfoTitleLbl.text = "UNKNOWN SHIP";
											shipInfoBodyLbl.text = "You don't have visibility of this enemy ship yet";
										} else {
											shipInfoTitleLbl.text = selectedBoardEntity.GetName().ToUpper();
											shipInfoBodyLbl.text = selectedBoardEntity.GetDescription();
										}

										if(Game.instance.CanBeRevealedBySearcherPreMove(selectedBoardEntity)) {
											revealBtn.gameObject.SetActive(true);
										}
									}
								}
							} else {
								// I'm still completing my move
								isDoneBtnActive = true;
							}
						} else {
							// Replay is offered only when a previous turn exists and no current
							// turn has begun.
							isReplayLastMoveBtnActive = Game.instance.previousTurn != null && Game.instance.currentTurn == null;

							isMenuBtnActive = true;

							if(!turnInfo.activeSelf) {
								turnInfo.SetActive(true);

								SetTurn(true);
								turnInfoTitleLbl.text = "Your turn";

								// The warning starts at 3 turns left. At 1 it shows red "must
								// attack this turn". Otherwise it is orange with the count, e.g. 2
								// gives "within 2 turns". Values of 0 or below also take the
								// orange branch.
								int turnsLeft = Game.instance.GetPlayersTurnsLeftUntilAutoDefeat();
								if(turnsLeft <= 3) {
									if(turnsLeft == 1) {
										turnInfoTitleLbl.text += " <size=-6><#ff0000>(Passivity Alert!)</color></size>\n<size=-14>You must attack a ship this turn!</size>";
									} else {
										turnInfoTitleLbl.text += " <size=-6><#ff7700>(Passivity Alert!)</color></size>\n<size=-14>You need to attack a ship within " + turnsLeft + " turn" + (turnsLeft != 1 ? "s" : string.Empty) + ".</size>";
									}
								}

								// Done is offered only on the optional follow-up prompts. The
								// other prompts require a move before the turn can end.
								switch(game.currentMovePromptType) {
									case Game.MovePromptType.ALL: {
										turnInfoBodyLbl.text = "Select a ship to move";
										break;
									}
									case Game.MovePromptType.ANOTHER_FIGHTER_MOVE: {
										turnInfoBodyLbl.text = "You may move another Fighter ship this turn";
										isDoneBtnActive = true;
										break;
									}
									case Game.MovePromptType.CHOOSE_FIGHTER_RETREAT: {
										turnInfoBodyLbl.text = "Select a Fighter to retreat from the battle";
										break;
									}
									case Game.MovePromptType.LIGHT_FIGHTER_MINEFIELD_RESOLUTION: {
										turnInfoBodyLbl.text = "Your Light Fighter must continue on";
										break;
									}
									case Game.MovePromptType.MOVE_SEARCHER: {
										turnInfoBodyLbl.text = "You may also move the activated Searcher this turn";
										isDoneBtnActive = true;
										break;
									}
									case Game.MovePromptType.ACTIVATE_SEARCHER: {
										turnInfoBodyLbl.text = "You may also activate the Searcher that you moved this turn";
										isDoneBtnActive = true;
										break;
									}
								}
							}
						}
					} else {
						turnInfoTitleLbl.text = string.Empty;
						HideTurn();
					}
				} else {
					if(!game.isProcessingTurnAction) {
						turnInfo.SetActive(true);

						SetTurn(false);
						turnInfoTitleLbl.gameObject.SetActive(true);
						turnInfoTitleLbl.text = "Waiting for opponent";
						turnInfoBodyLbl.text = string.Empty;

						// The AI confirm button appears only in AI games on Development builds.
						if(game.settings.type == Game.Type.AI && ResourceSingleton<DoomstarSettings>.Instance.buildType == DoomstarSettings.BuildType.Development) {
							isAiConfirmBtnActive = true;
						}
					} else {
						turnInfoTitleLbl.text = "Waiting for opponent";
					}

					isMenuBtnActive = true;
				}
				break;
			}
			case Game.State.FINISHED: {
				isFinishedReplayLastMoveBtnActive = true;
				// Exactly one of the reveal and unreveal buttons shows, depending on
				// isGameOverReveal.
				isRevealBtnActive = isGameOverReveal == false;
				isUnrevealBtnActive = isGameOverReveal == true;

				// Mission wording is used only for AI scenario games. Everything else gets "Game
				// over!".
				if(game.settings.type == Game.Type.AI && game.settings.scenarioId > -1) {
					if(game.winningPlayerId == Player.me.id) {
						turnInfoTitleLbl.text = "Mission success!";
					} else {
						turnInfoTitleLbl.text = "Mission failed.";
					}
				} else {
					turnInfoTitleLbl.text = "Game over!";
				}
				HideTurn();
				break;
			}
		}

		doneBtn.gameObject.SetActive(isDoneBtnActive);
		retreatBtn.gameObject.SetActive(isRetreatBtnActive);
		activateBtn.gameObject.SetActive(isActivateBtnActive);
		replayLastMoveBtn.gameObject.SetActive(isReplayLastMoveBtnActive);
		finishedReplayLastMoveBtn.gameObject.SetActive(isFinishedReplayLastMoveBtnActive);
		revealEnemyFleetBtn.gameObject.SetActive(isRevealBtnActive);
		unrevealEnemyFleetBtn.gameObject.SetActive(isUnrevealBtnActive);
		menuBtn.gameObject.SetActive(isMenuBtnActive);
		aiConfirmBtn.gameObject.SetActive(isAiConfirmBtnActive);
		// Updated only while the button shows. The "0.0" format keeps one decimal, e.g. 0.73 gives
		// "0.7".
		if(isAiConfirmBtnActive) {
			aiAggressionLbl.text = "Aggression: " + AILogic.currentAggression.ToString("0.0");
		}
	}


	private void HideTurn() {
		myTurnArrowOn.SetActive(false);			
		myTurnArrowOff.SetActive(false);	
		theirTurnArrowOn.SetActive(false);		
		theirTurnArrowOff.SetActive(false);			
	}

	/// <summary>
	/// The arrows are tied to seats. For player id 0 the "my" arrow marks my turn; for any other id
	/// the "their" arrow does. The Off arrows are only touched by HideTurn.
	/// </summary>
	private void SetTurn(bool isMyTurn) {
		if(Player.me.id == 0) {
			myTurnArrowOn.SetActive(isMyTurn);
			theirTurnArrowOn.SetActive(!isMyTurn);
		} else {
			theirTurnArrowOn.SetActive(isMyTurn);
			myTurnArrowOn.SetActive(!isMyTurn);
		}
	}
}
