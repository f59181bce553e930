/*
 * Builds and removes the board view for a Game. Init subscribes to the board's selection event,
 * lays out one pooled tile render per board cell plus axis labels, creates one entity render per
 * board entity, and arranges the local player's unplaced entities beside the board above a row of
 * selection tiles. Lookups go through tileRenders, indexed [x, y] like board.tiles, and through
 * the entityRenders list. OnGameStarted hides the selection tiles, resets tile states, refreshes
 * entities and starts the camera move. Clear unsubscribes and destroys or returns everything to
 * the pool.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameRender : MonoBehaviour {
	/// <summary>
	/// World distance between adjacent tile centres; x grows with board x and z falls as board y
	/// grows, so tile (2, 3) sits at (10.6, 0, -15.9).
	/// </summary>
	public const float BOARD_SIZE_FACTOR = 5.3f;
	public static GameRender instance;

	// Board
	public GameObject gridCanvas;

	public BoardTileRender boardTilePrefab;
	/// <summary>
	/// Selection tiles shown beneath the unplaced entities, one per entity type.
	/// </summary>
	List<BoardTileRender> tileSelectionRenders = new List<BoardTileRender>();
	public BoardTileRender[,] tileRenders { get; private set; }

	public BoardEntityRender boardEntityPrefab;
	List<BoardEntityRender> entityRenders = new List<BoardEntityRender>();

	public Material hiddenP1Material;
	public Material hiddenP2Material;

	// Game
	Game game;

	// Board
	GameObject tileHolder;
	GameObject preSelectionTileHolder;
	GameObject entityHolder;
	/// <summary>
	/// CreateBoard labels columns from this list, so the board width must not exceed its 13
	/// entries.
	/// </summary>
	List<string> axisLetters = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M" };
	List<BoardTileRender> dirtyTileRenders = new List<BoardTileRender>();
	List<BoardEntityRender> dirtyEntityRenders = new List<BoardEntityRender>();
	bool isDirty = false;

	/// <summary>
	/// Stays inactive until Init.
	/// </summary>
	void Awake() {
		instance = this;

		// Hide until a game starts
		gameObject.SetActive(false);
		gridCanvas.SetActive(false);
	}

	/// <summary>
	/// Order matters: the tiles must exist before DrawBoardEntitySelection sets placement states on
	/// them, and the entity renders must exist before it looks them up. Entities with a null
	/// position are the unplaced ones.
	/// </summary>
	public void Init(Game game) {
		this.game = game;
		
		// listen for event
		game.board.onMySelectionUpdated += Board_onMySelectionUpdated;

		gameObject.SetActive(true);

		CreateBoard();
		CreateEntities();
		DrawBoardEntitySelection(Player.me, game.board.GetBoardEntitiesByPlayer(Player.me).FindAll(ent => ent.position == null));
		Game.instance.board.UpdatePlacementBoardEntityQuantities(null);

		// Occupied tiles are marked now only if the game is already running and it is the local
		// player's turn.
		if ( game.state == Game.State.IN_PROGRESS ) {
			if ( game.IsMyTurn() ) {
				OnTurnStarted();
			}
		}
	}

	/// <summary>
	/// Uses game, so Init must have run first; unsubscribing first keeps later selection events
	/// from reaching this render.
	/// </summary>
	public void Clear() {
		game.board.onMySelectionUpdated -= Board_onMySelectionUpdated;
		gameObject.SetActive(false);

		DestroyBoard();
		DestroyEntities();
		RemoveSelectionBoardTiles();
	}

	#region Board
	void CreateBoard() {
		gridCanvas.SetActive(true);

		// Create tile prefab instances from board
		tileHolder = new GameObject("Tiles");
		tileHolder.transform.SetParent( gridCanvas.transform );

		// One render per cell, width by length, indexed the same way as board.tiles.
		tileRenders = new BoardTileRender[game.board.width, game.board.length];
		for ( int x = 0; x < game.board.width; x++ ) {
			for ( int y = 0; y < game.board.length; y++ ) {
				BoardTileRender boardTileRender = AssetsManager.instance.GetNextExistingBoardTile();
				boardTileRender.transform.SetParent(tileHolder.transform);
				boardTileRender.transform.localPosition = new Vector3(x * BOARD_SIZE_FACTOR, 0, -y * BOARD_SIZE_FACTOR);
				// Init resets all states, which clears any highlighting left on a reused pooled
				// tile.
				boardTileRender.Init( game.board.tiles[x, y] );
				boardTileRender.gameObject.SetActive(true);
				tileRenders [x, y] = boardTileRender;
			}
		}

		// Create board axis label prefab instances
		for ( int i = 0; i < game.board.width; i++ ) {
			BoardAxisLabelRender boardAxisLabelRender = AssetsManager.instance.GetNextExistingBoardAxisLabel();
			boardAxisLabelRender.transform.SetParent(tileHolder.transform);
			// For player 0, column labels run beyond the last row; for player 1, they run beyond
			// row 0 and are turned 180 degrees to face that side.
			if(Player.me.id == 0)
			{
				boardAxisLabelRender.transform.localPosition = new Vector3(i * BOARD_SIZE_FACTOR, 0, -game.board.length * BOARD_SIZE_FACTOR + 1.06f);
				boardAxisLabelRender.transform.localRotation = Quaternion.identity;
			}
			else
			{
				boardAxisLabelRender.transform.localPosition = new Vector3(i * BOARD_SIZE_FACTOR, 0, 4.24f);
				boardAxisLabelRender.transform.localRotation = Quaternion.Euler ( 0, -180, 0);
			}
			boardAxisLabelRender.gameObject.SetActive(true);
			boardAxisLabelRender.Init( axisLetters[i] );
		}

		for ( int i = 0; i < game.board.length; i++ ) {
			BoardAxisLabelRender boardAxisLabelRender = AssetsManager.instance.GetNextExistingBoardAxisLabel();
			boardAxisLabelRender.transform.SetParent(tileHolder.transform);
			if(Player.me.id == 0)
			{
				boardAxisLabelRender.transform.localPosition = new Vector3(-4.24f, 0, -i * BOARD_SIZE_FACTOR);
				boardAxisLabelRender.transform.localRotation = Quaternion.identity;
			}
			else
			{
				boardAxisLabelRender.transform.localPosition = new Vector3(BOARD_SIZE_FACTOR * game.board.width - 1.06f, 0, -i * BOARD_SIZE_FACTOR);
				boardAxisLabelRender.transform.localRotation = Quaternion.Euler ( 0, -180, 0);
			}
			boardAxisLabelRender.gameObject.SetActive(true);
			// Rows are numbered from the top, so on a length-8 board y=0 reads "8" and y=7 reads
			// "1".
			boardAxisLabelRender.Init( ( game.board.length - i ).ToString() );
		}

    }

	/// <summary>
	/// Pooled tiles, labels and explosions go back to AssetsManager before the holder is destroyed.
	/// </summary>
	void DestroyBoard() {
		AssetsManager.instance.ResetExistingBoardTiles();
        AssetsManager.instance.ResetExistingBoardAxisLabels();
		AssetsManager.instance.ResetExistingExplosions();

		if ( tileHolder != null ) {
			Destroy( tileHolder );
			tileHolder = null;
		}

		tileRenders = new BoardTileRender[0, 0];
	}

	/// <summary>
	/// An empty list returns early, so no selection tiles are created. The list is sorted in place
	/// by type, and each new type opens a column one tile further along x, with entities of the
	/// same type sharing one position. For example, types A, A, B, C make 3 columns at x0, x0+5.3
	/// and x0+10.6; the shift of 5.3 then centres them at x0-5.3, x0 and x0+5.3.
	/// </summary>
	public void DrawBoardEntitySelection(Player player, List<BoardEntity> boardEntities) {
		if ( boardEntities.Count == 0 ) {
			return;
		}

		Vector3 pos;
		if ( player.id == 0 ) {
			pos = new Vector3(game.board.width * BOARD_SIZE_FACTOR / 2f - 2.65f, 0, -(game.board.length + 0.5f) * BOARD_SIZE_FACTOR);
		} else if ( player.id == 1 ) {
			pos = new Vector3(game.board.width * BOARD_SIZE_FACTOR / 2f - 2.65f, 0, 7.95f);
		} else {
			pos = new Vector3();
		}

		boardEntities.Sort((e1, e2) => ( e1.type.CompareTo(e2.type) ));

		float boardEntitySpacing = BOARD_SIZE_FACTOR;

		//Initialize
		BoardEntity.Type lastType = boardEntities [0].type;
		int totalRows = 1;

		//Spawn
		for ( int i = 0; i < boardEntities.Count; i++ ) {
			BoardEntity boardEntity = boardEntities [i];
			BoardEntityRender boardEntityRender = GetBoardEntityRenderByEntity(boardEntity);

			if ( boardEntity.type != lastType ) {
				pos.x += boardEntitySpacing;
				lastType = boardEntity.type;
				totalRows++;
			}

			boardEntityRender.transform.position = pos;
		}

		//Align to centre
		float shift = ( (totalRows - 1) / 2.0f ) * boardEntitySpacing;
		for ( int i = 0; i < boardEntities.Count; i++ ) {
			BoardEntity boardEntity = boardEntities [i];
			BoardEntityRender boardEntityRender = GetBoardEntityRenderByEntity(boardEntity);

			Vector3 finalPos = boardEntityRender.transform.position;
			finalPos.x -= shift;
			finalPos.y = 2.2f;

			boardEntityRender.SetSelectionPosition(finalPos);
		}

		List<BoardPosition> placementPositions = game.board.GetSelectionPositions(player);
		for ( int i = 0; i < placementPositions.Count; i++ ) {
			BoardPosition placementPosition = placementPositions [i];
			// Uses the local player's placement state whatever the player argument is.
			GetBoardTileRenderByPosition(placementPosition).SetBaseState( BoardTileRender.GetMyBasePlacementState() );
		}

		// One selection tile per type column, so count equals totalRows.
		CreateSelectionBoardTiles(player, totalRows);
	}

	/// <summary>
	/// Starts half the row's length left of the board centre and steps one tile per column; for
	/// example, width 8 and count 3 give x = 13.25, 18.55 and 23.85.
	/// </summary>
	void CreateSelectionBoardTiles(Player player, int count) {
		preSelectionTileHolder = new GameObject("PreSelection Tiles");
		preSelectionTileHolder.transform.SetParent(gridCanvas.transform);

		Vector3 spawnPos = new Vector3(game.board.width * BOARD_SIZE_FACTOR / 2f - BOARD_SIZE_FACTOR * count / 2.0f, 0, player.id == 0 ? -(game.board.length + 0.5f) * BOARD_SIZE_FACTOR : 7.95f);
		for ( int i = 0; i < count; i++ ) {
			BoardTileRender boardTileRender = AssetsManager.instance.GetNextExistingBoardTile();
			boardTileRender.name = "SelectionTile_" + i;
			// A null tile makes IsPreSelection true and skips corner rotation.
			boardTileRender.Init(null);		// Pre-placement tile doesn't have a position, init boardTile to null
			boardTileRender.SetBaseState( BoardTileRender.GetMyBaseState() );
			boardTileRender.transform.SetParent(preSelectionTileHolder.transform);
			boardTileRender.transform.position = spawnPos;
			boardTileRender.gameObject.SetActive(true);

			spawnPos.x += BOARD_SIZE_FACTOR;
			tileSelectionRenders.Add(boardTileRender);
		}
	}

	void RemoveSelectionBoardTiles() {
		if ( preSelectionTileHolder != null ) {
			Destroy( preSelectionTileHolder );
			preSelectionTileHolder = null;
		}
		tileSelectionRenders.Clear();
	}

	/// <summary>
	/// Unlike RemoveSelectionBoardTiles, this keeps the holder and only deactivates it, but it
	/// still empties the list.
	/// </summary>
	void HideSelectionBoardTiles() {
		if ( preSelectionTileHolder != null ) {
			preSelectionTileHolder.gameObject.SetActive(false);
		}
		tileSelectionRenders.Clear();
	}

	/// <summary>
	/// Shows the selection row only while the local player still has unplaced selection entities.
	/// </summary>
	void Board_onMySelectionUpdated ()
	{
		if(null == preSelectionTileHolder)
			return;
		
		preSelectionTileHolder.SetActive ((Game.instance.board.GetUnplacedSelectionEntities (Player.me).Count > 0));
	}

	#endregion
	#region Entities
	void CreateEntities() {
		Debug.Log("CreateEntities");
		// Clearing first stops a repeated call from duplicating renders.
		DestroyEntities();

		// Holder transform for entity render instances
		entityHolder = new GameObject("Entities");
		entityHolder.transform.SetParent( this.transform );

		// Create entity renders for each existing board entity
		List<BoardEntity> p1BoardEntities = game.board.p1BoardEntities;
		List<BoardEntity> p2BoardEntities = game.board.p2BoardEntities;
		List<BoardEntity> neutralBoardEntities = game.board.neutralBoardEntities;

		for ( int i = 0; i < p1BoardEntities.Count; i++ ) {
			BoardEntity entity = p1BoardEntities[i];
			BoardEntityRender boardEntityRender = GenerateBoardEntityPrefab( entity );
			boardEntityRender.CustomUpdate();
			entityRenders.Add( boardEntityRender );
		}

		for ( int i = 0; i < p2BoardEntities.Count; i++ ) {
			BoardEntity entity = p2BoardEntities[i];
			BoardEntityRender boardEntityRender = GenerateBoardEntityPrefab( entity );
			boardEntityRender.CustomUpdate();
			entityRenders.Add( boardEntityRender );
		}

		for ( int i = 0; i < neutralBoardEntities.Count; i++ ) {
			BoardEntity entity = neutralBoardEntities[i];
			BoardEntityRender boardEntityRender = GenerateBoardEntityPrefab( entity );
			boardEntityRender.CustomUpdate();
			entityRenders.Add( boardEntityRender );
		}
	}


	void DestroyEntities() {
		if (entityHolder != null) {
			Destroy(entityHolder);
			entityHolder = null;
		}

		entityRenders.Clear();
	}

	/// <summary>
	/// Entity renders are instantiated rather than pooled and parented to entityHolder, which
	/// CreateEntities must have created.
	/// </summary>
	BoardEntityRender GenerateBoardEntityPrefab(BoardEntity entity) {
		BoardEntityRender boardEntityRender = Instantiate(this.boardEntityPrefab);
		boardEntityRender.transform.SetParent( entityHolder.transform );
		boardEntityRender.Init( entity );
		return boardEntityRender;
	}
	#endregion

	public void OnGameStarted() {
		HideSelectionBoardTiles();
		// Clears the placement highlighting set during selection.
		ClearAllBoardTileRenderStates();

		foreach(BoardEntityRender boardEntityRender in entityRenders) {
			boardEntityRender.UpdateVisibility();
			boardEntityRender.CustomUpdate();
		}

		CameraManager.instance.OnGameStarted();
	}

	/// <summary>
	/// Each entity's tile gets a base state from its owner: no owner gives Neutral, which keeps the
	/// previous texture, and ids other than 0 or 1 leave the tile unchanged. Each entity's position
	/// is used directly, so every returned entity needs a position on the board.
	/// </summary>
	public void OnTurnStarted() {
		List<BoardEntity> boardEntities = game.board.GetEntities();
		for ( int m = boardEntities.Count, i = 0; i < m; i++ ) {
			BoardEntity boardEntity = boardEntities [i];
			BoardTileRender boardTileRender = GetBoardTileRenderByPosition(boardEntity.position);
			if ( boardEntity.owner == null ) {
				boardTileRender.SetBaseState( BoardTileRender.BaseState.Neutral );
			} else if ( boardEntity.owner.id == 0 ) {
				boardTileRender.SetBaseState( BoardTileRender.BaseState.P1 );
			} else if ( boardEntity.owner.id == 1 ) {
				boardTileRender.SetBaseState( BoardTileRender.BaseState.P2 );
			}
		}
	}

	/// <summary>
	/// Full reset, including base states and debug AI display; the soft variant below keeps base
	/// states.
	/// </summary>
	public void ClearAllBoardTileRenderStates() {
		for ( int w = game.board.width, x = 0; x < w; x++ ) {
			for ( int y = 0, l = game.board.length; y < l; y++ ) {
				tileRenders [x, y].Reset();
			}
		}
	}

	public void SoftClearAllBoardTileRenderStates() {
		for ( int w = game.board.width, x = 0; x < w; x++ ) {
			for ( int y = 0, l = game.board.length; y < l; y++ ) {
				tileRenders [x, y].SoftReset();
			}
		}
	}

	public BoardTileRender GetBoardTileRenderByPosition(BoardPosition position) {
		// No bounds check: the position must lie inside the board.
		return tileRenders [position.x, position.y];
	}

	public BoardEntityRender GetBoardEntityRenderByEntity(BoardEntity boardEntity) {
		// Linear search; List.Find returns null when no render matches.
		return entityRenders.Find(obj => obj.boardEntity == boardEntity);
	}

	public void UpdateAllEntities() {
		foreach ( BoardEntityRender boardEntityRender in entityRenders ) {
			boardEntityRender.CustomUpdate();
		}
	}

	#region Updates
	public void CustomUpdate() {
	}
	#endregion
}
