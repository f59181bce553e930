using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the main camera behind the local player's side and moves it into its game position when
/// play starts.
/// </summary>
public class CameraManager : MonoBehaviour {
	public static CameraManager instance;
	public Transform p1Loc;
	public Transform p2Loc;

	public Camera mainCam;
	public Camera whiteCamera;

	Vector3 centreBoardPos;
	Vector3 mainGamePosition;
	bool hasInit = false;

	void Awake() {
		instance = this;
	}

	public void InitCamPosition(Game.State gameState, Vector3 centreBoardPos, int myPlayerId, int boardWidth, int boardLength) {
		this.centreBoardPos = centreBoardPos;

		hasInit = true;

		// Make sure the cam is in the right spot
		if ( myPlayerId == 0 ) {
			// The camera is only reparented for ids 0 and 1; with any other id it keeps its
			// current parent.
			mainCam.transform.SetParent( p1Loc );
		} else if ( myPlayerId == 1 ) {
			mainCam.transform.SetParent( p2Loc );
		}
			
		Vector3 pos = mainCam.transform.parent.localPosition;
		// Centres the rig on the board's x axis. For example, a width of 9 gives (4.5 - 0.5) * 5.3
		// = 21.2.
		pos.x = (boardWidth / 2f - 0.5f) * GameRender.BOARD_SIZE_FACTOR;
		mainCam.transform.parent.localPosition = pos;

		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;

		// Then look at the centre of the board
		mainCam.transform.LookAt(centreBoardPos);

		// Adjust back/forwards pos according to board length for viewing pleasure, so we don't see so much greyscale in a 5 long board
		int lengthDifference = Board.DEFAULT_LENGTH - boardLength;
		// Each row under 9 moves the camera 15 units forward. A 5-long board moves it 60 units
		// closer, and a board longer than 9 moves it back.
		mainCam.transform.Translate( mainCam.transform.forward * (lengthDifference * 15f), Space.World );

		// This is saved before the waiting pull-back, so OnGameStarted returns the camera to the
		// framed position.
		mainGamePosition = mainCam.transform.localPosition;

		 if ( gameState == Game.State.WAITING_FOR_OPPONENT_TO_JOIN ) {
			// Move the cam back a few units
			mainCam.transform.Translate( -mainCam.transform.forward*16, Space.World );
			mainCam.transform.Translate( mainCam.transform.forward*4, Space.Self );
		}	
	}
	public void OnGameStarted() {
		// Move camera to main game screen position
		iTween.MoveTo(mainCam.gameObject, iTween.Hash("time", 2f, "position", mainGamePosition, "islocal", true, "easetype", iTween.EaseType.easeInOutSine, "looktime", centreBoardPos, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Runs when the iTween move ends, through the oncomplete name. Renaming this method breaks
	/// that callback.
	/// </summary>
	void OnComplete() {
		if ( SceneManager.instance.game.settings.type == Game.Type.AI ) {
			AILogic.TriggerDialogue( new List<Lexicon.CharacterTextType> { Lexicon.CharacterTextType.Hello, Lexicon.CharacterTextType.Intro }, true );
		}
	}

	void Update () {
		
	}
}
