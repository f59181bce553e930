/*
 * Models the game board: a width-by-length grid of tiles plus three entity lists (neutral, player
 * 1, player 2) and the queries, placement and range rules that act on them. Setup must run in
 * order: Init stores the settings and builds tiles, the neighbour cache and corner marks, then
 * OnCreate clones the starting entities from those settings. During the placement phase, entities
 * are put into each player's starting bounds by hand, at random or from a stored selection; render
 * tiles and quantity badges are refreshed and onMySelectionUpdated is raised. The board state can
 * be written to JSON and read back, either whole or as entity lists only.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class Board : IJSONEncodable, IJSONEntity {

	public const int DEFAULT_WIDTH = 13;
	public const int DEFAULT_LENGTH = 9;
	
	/// <summary>
	/// Raised by OnSelectionUpdated after the quantity badges have been refreshed, whenever a
	/// placement change goes through the local-player paths below.
	/// </summary>
	public event Action onMySelectionUpdated;
	
	public int width { get; private set; }
	public int length { get; private set; }
	/// <summary>
	/// Indexed [x, y] with x in 0..width-1 and y in 0..length-1; x = 0 is the left edge and y = 0
	/// the top edge, as ProcessBoardCornerTiles marks them.
	/// </summary>
	public BoardTile[,] tiles { get; private set; }
	
	/// <summary>
	/// Set only by Init; CreateBoardEntities and GetSelectionPositions read it, so Init must come
	/// before them. PopulateFromJSON does not set it.
	/// </summary>
	private GameSettings gameSettings;
	
	/// <summary>
	/// Player id 0 maps to p1BoardEntities, id 1 to p2BoardEntities, and any other id to the
	/// neutral list. Entity ids are list indices, so they are unique only within one list.
	/// </summary>
	public List<BoardEntity> neutralBoardEntities = new List<BoardEntity>();
	public List<BoardEntity> p1BoardEntities = new List<BoardEntity>();
	public List<BoardEntity> p2BoardEntities = new List<BoardEntity>();
	
	/// <summary>
	/// Default direction set for GetValidAdjacentRowPositions; each entry is a unit step that is
	/// multiplied by the distance walked.
	/// </summary>
	private List<BoardPosition> standardDirList = new List<BoardPosition> {
		new BoardPosition(1, 0),	// right
		new BoardPosition(-1, 0),	// left
		new BoardPosition(0, -1),	// up
		new BoardPosition(0, +1)	// down
	};

	// cache surrounding positions 
	private Dictionary<int, List<BoardPosition>> surroundingBoardPositionCache = new Dictionary<int, List<BoardPosition>>();

	public Board() {
	}
	
	/// <summary>
	/// Builds only the tiles; entities are not created until OnCreate.
	/// </summary>
	public void Init(GameSettings gameSettings) {
		this.gameSettings = gameSettings;

		CreateTiles(gameSettings.boardWidth, gameSettings.boardLength);
	}

	/// <summary>
	/// Needs Init first for gameSettings, and needs Game.instance.players to hold at least two
	/// players.
	/// </summary>
	public void OnCreate() {
		CreateBoardEntities();
	}

	/// <summary>
	/// Each entity's id is its index in the settings list. Neutrals get no owner and start VISIBLE;
	/// player entities start in SELECTION state with no position. Neutrals are appended to the
	/// existing list, while both player lists are replaced.
	/// </summary>
	private void CreateBoardEntities() {
		for (int i = 0; i < gameSettings.neutralBoardEntities.Count; i++) {
			BoardEntity neutralBoardEntity = gameSettings.neutralBoardEntities[i].Clone();

			neutralBoardEntity.Init(i, null, null, null, BoardEntity.State.VISIBLE);

			neutralBoardEntities.Add(neutralBoardEntity);
		}

		p1BoardEntities = new List<BoardEntity>();
		for (int i = 0; i < gameSettings.p1StartingEntities.Count; i++) {
			BoardEntity p1BoardEntity = gameSettings.p1StartingEntities[i].Clone();

			p1BoardEntity.Init(i, Game.instance.players[0], null, null, BoardEntity.State.SELECTION);

			p1BoardEntities.Add(p1BoardEntity);
		}

		p2BoardEntities = new List<BoardEntity>();
		for (int i = 0; i < gameSettings.p2StartingEntities.Count; i++) {
			BoardEntity p2BoardEntity = gameSettings.p2StartingEntities[i].Clone();
			p2BoardEntity.Init(i, Game.instance.players[1], null, new BoardPosition(0, 1), BoardEntity.State.SELECTION);

			p2BoardEntities.Add(p2BoardEntity);
		}
	}

	/// <summary>
	/// width and length must be assigned before the cache and corner steps, because both read them
	/// to bound coordinates.
	/// </summary>
	private void CreateTiles(int width, int length) {
		this.width = width;
		this.length = length;
		tiles = new BoardTile[width, length];
		
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < length; y++) {
				tiles[x, y] = new BoardTile();
				tiles[x, y].Init(new BoardPosition(x, y));
			}
		}
		
		// The cache uses Dictionary.Add and is never cleared, so a second CreateTiles on the same
		// board throws on the duplicate keys.
		CreateSurroundPositionCache();
		ProcessBoardCornerTiles();
	}

	/// <summary>
	/// Later assignments overwrite earlier ones on degenerate boards: with width 1, tile [0,0] is
	/// set to TopLeft and then to TopRight, so a one-column board keeps only the right corners.
	/// </summary>
	private void ProcessBoardCornerTiles() {
		tiles[0, 0].corner = BoardTile.Corner.TopLeft;
		tiles[0, length - 1].corner = BoardTile.Corner.BottomLeft;
		tiles[width - 1, 0].corner = BoardTile.Corner.TopRight;
		tiles[width - 1, length - 1].corner = BoardTile.Corner.BottomRight;
	}

	/// <summary>
	/// Does no bounds check; an off-board position throws IndexOutOfRangeException, so check it
	/// with IsValidBoardPosition first.
	/// </summary>
	public BoardTile GetBoardTile(BoardPosition pos) {
		return tiles[pos.x, pos.y];
	}

	/// <summary>
	/// The key depends on mode and board size, so a 13x9 board reads
	/// "myStartingEntities_&lt;mode&gt;_13x9". The empty default skips loading. The stored playerId
	/// lets PlaceBoardEntitiesByReference mirror the layout when it was saved as the other player.
	/// </summary>
	public void UseLastSelection() {
		string json = PlayerPrefs.GetString("myStartingEntities_" + Game.instance.settings.mode + "_" + Game.instance.settings.boardWidth + "x" + Game.instance.settings.boardLength, string.Empty);
		if (json.Length > 0) {
			JSONWrapper wrapper = new JSONWrapper(json);
			int playerId = wrapper.GetInt("playerId", 0);
			List<BoardEntity> entities = new List<BoardEntity>();
			wrapper.Get("entities", ref entities);
			PlaceBoardEntitiesByReference(Player.me, playerId, entities);
		}
	}

	/// <summary>
	/// If every entity is already placed, the call re-rolls the layout instead, keeping entities
	/// that have a preselectedPosition. Free selection positions are then handed out at random to
	/// each unplaced entity.
	/// </summary>
	public void RandomlyPlaceBoardEntities(Player player) {
		List<BoardEntity> boardEntities = GetBoardEntitiesByPlayer(player);
		List<BoardPosition> selectionPositions = GetSelectionPositions(player);

		List<BoardEntity> unplacedBoardEntities = boardEntities.FindAll(ent => { return ent.position == null; });
		// An entity is unplaced when its position is null.
		if (unplacedBoardEntities.Count == 0) {	// all units were placed, lets clear and randomize it again
			for (int i = 0; i < boardEntities.Count; i++) {
				if (boardEntities[i].preselectedPosition == null) {
					// Restores the placement highlight on the tile being vacated before its entity
					// is cleared.
					GameRender.instance.GetBoardTileRenderByPosition(boardEntities[i].position).SetBaseState(BoardTileRender.GetMyBasePlacementState());

					boardEntities[i].SetPosition(null);
				}
			}
		}

		// Drops every position that already holds any entity, including preselected ones, so
		// random picks land only on free tiles.
		selectionPositions.RemoveAll(pos => { return GetBoardEntitiesByPosition(pos).Count > 0; } );
		
		int boardEntitiesCount = boardEntities.Count;
		for (int i = 0; i < boardEntitiesCount; i++) {
			BoardEntity boardEntity = boardEntities[i];
			if (boardEntity.position == null) {
				int randomIndex;
				int cnt = 0;
				// The integer Random.Range excludes its upper bound, so picks fall in 0..Count-1.
				// A pick is retried up to 100 times when PlaceBoardEntityAtPosition rejects it
				// under the negasphere rule.
				do {
					randomIndex = Mathf.FloorToInt(UnityEngine.Random.Range(0, selectionPositions.Count));
					cnt++;
				} while (!PlaceBoardEntityAtPosition(boardEntity, selectionPositions[randomIndex], true) && cnt < 100);

				// After 100 rejected picks the entity stays unplaced; the error is logged and
				// every remaining entity is left unplaced too.
				if (boardEntity.position == null) {
					Debug.LogError("CAN'T PLACE [" + boardEntity + "] :(");
					break;
				}

				GameRender.instance.GetBoardTileRenderByPosition(selectionPositions[randomIndex]).SetBaseState(BoardTileRender.BaseState.None);

				// Removing the used position keeps two entities from sharing a tile; it relies on
				// randomIndex still being the index of the successful pick.
				selectionPositions.RemoveAt(randomIndex);
			}
		}
		
		GameRender.instance.UpdateAllEntities();
		if (player.IsMe()) {
			OnSelectionUpdated();
		}
	}
	
	/// <summary>
	/// Returns false for a negasphere whose eight-neighbourhood holds a black hole; every other
	/// entity always passes. With isDoPlace false it only checks, which lets callers test a tile
	/// without moving the entity.
	/// </summary>
	private bool PlaceBoardEntityAtPosition(BoardEntity boardEntity, BoardPosition position, bool isDoPlace) {
		// we don't want negaspheres to be placed next to black holes
		if (boardEntity.type == BoardEntity.Type.NEGASPHERE) {
			List<BoardPosition> surroundingPositions = GetSurroundingPositions(position);
			if (surroundingPositions.Exists(checkPos => { return IsBoardEntityTypeAtPosition(BoardEntity.Type.BLACK_HOLE, checkPos); })) {
				return false;
			}
		}

		if (isDoPlace) {
			boardEntity.SetPosition(position);
		}

		return true;
	}

	/// <summary>
	/// First hides every badge, then shows one badge per type, on the first unplaced entity of that
	/// type. The count excludes ignoreBoardEntity: with three unplaced fighters and one of them
	/// ignored, the first other fighter shows 2 and the ignored one shows none.
	/// </summary>
	public void UpdatePlacementBoardEntityQuantities(BoardEntity ignoreBoardEntity = null) {
		List<BoardEntity> allMyBoardEntities = GetBoardEntitiesByPlayer(Player.me);
		for (int i = 0; i < allMyBoardEntities.Count; i++) {
			BoardEntityRender boardEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(allMyBoardEntities[i]);
			boardEntityRender.ToggleQuantity(false);
		}

		List<BoardEntity> unplacedBoardEntities = GetBoardEntitiesByPlayer(Player.me).FindAll(ent => ent.position == null);
		List<BoardEntity.Type> badgedTypes = new List<BoardEntity.Type>();
		for (int i = 0; i < unplacedBoardEntities.Count; i++) {
			BoardEntity boardEntity = unplacedBoardEntities[i];
			if (boardEntity == ignoreBoardEntity) {
				continue;
			}

			if (!badgedTypes.Contains(boardEntity.type)) {
				badgedTypes.Add(boardEntity.type);

				BoardEntityRender boardEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(boardEntity);
				boardEntityRender.ToggleQuantity(true);
				boardEntityRender.UpdateQuantity(unplacedBoardEntities.FindAll(ent => ent.type == boardEntity.type && ent != ignoreBoardEntity).Count);
			}
		}
	}

	/// <summary>
	/// Copies positions from a reference list, matched by entity id. The inversion test compares
	/// Player.me with the reference id rather than the player argument, and SwapBoardPosition
	/// mirrors each position.
	/// </summary>
	public void PlaceBoardEntitiesByReference(Player player, int referencePlayerId, List<BoardEntity> referenceEntityList) {
		bool isInverted = Player.me.id != referencePlayerId;	// if the id's aren't matching, we have to invert the placement for a mirrored placement

		List<BoardEntity> boardEntities = GetBoardEntitiesByPlayer(player);
		List<BoardPosition> selectionPositions = GetSelectionPositions(player);

		// reset selection tiles
		for (int i = 0; i < selectionPositions.Count; i++) {
			// Every selection tile is first put back to the placement highlight; only tiles that
			// receive an entity are then cleared to None.
			GameRender.instance.GetBoardTileRenderByPosition(selectionPositions[i]).SetBaseState(BoardTileRender.GetMyBasePlacementState());
		}

		// reset all entities
		for (int i = 0; i < boardEntities.Count; i++) {
			BoardEntity boardEntity = boardEntities[i];
			// An entity with no matching reference id is logged and keeps its current position.
			BoardEntity refEntity = referenceEntityList.Find(refEnt => refEnt.id == boardEntity.id);
			if (refEntity != null) {
				boardEntity.SetPosition(isInverted ? SwapBoardPosition(refEntity.position) : refEntity.position );
				GameRender.instance.GetBoardTileRenderByPosition(boardEntity.position).SetBaseState(BoardTileRender.BaseState.None);
			} else {
				Debug.LogError("We have mismatching entity references:" + boardEntity.id);
			}
		}

		GameRender.instance.UpdateAllEntities();
		if (player.IsMe()) {
			OnSelectionUpdated();
		}
	}

	/// <summary>
	/// Only alive entities with no position count, because GetBoardEntitiesByPlayer filters out the
	/// dead.
	/// </summary>
	public List<BoardEntity> GetUnplacedSelectionEntities(Player player) {
		return GetBoardEntitiesByPlayer(player).FindAll(entity => { return entity.position == null; });
	}

	public List<BoardEntity> GetUnplacedSelectionEntities(Player player, BoardEntity.Type type) {
		return GetBoardEntitiesByPlayer(player).FindAll(entity => { return entity.position == null && entity.type == type; });
	}

	/// <summary>
	/// Succeeds only when the position lies in the player's starting bounds, no live entity stands
	/// there, and the negasphere rule allows it. The event is raised only on a real placement,
	/// whichever player is passed in.
	/// </summary>
	public bool PlaceEntityOnSelectionPosition(Player player, BoardEntity entity, BoardPosition position, bool isDoPlace) {
		List<BoardPosition> positions = GetSelectionPositions(player);
		if (positions.Exists(pos => { return pos == position; })) {
			if (GetBoardEntitiesByPosition(position).Count == 0) {
				if (PlaceBoardEntityAtPosition(entity, position, isDoPlace)) {
					if (isDoPlace) {
						OnSelectionUpdated();
					}

					return true;
				} else {
					return false;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Clearing the position is enough to return the entity to the unplaced pool; the badges and
	/// event then refresh.
	/// </summary>
	public void RemoveEntityOnPlacementTile(Player player, BoardEntity entity) {
		entity.SetPosition(null);
		OnSelectionUpdated();
	}

	/// <summary>
	/// The badges are updated before listeners run, so handlers see the current counts.
	/// </summary>
	private void OnSelectionUpdated() {
		UpdatePlacementBoardEntityQuantities();
		
		if (onMySelectionUpdated != null) {
			onMySelectionUpdated.Invoke();
		}
	}

	/// <summary>
	/// Bounds include min and exclude max: minX 0, maxX 2, minY 0, maxY 3 yields 2 x 3 = 6
	/// positions. Ids other than 0 and 1 get an empty list.
	/// </summary>
	public List<BoardPosition> GetSelectionPositions(Player player) {
		List<BoardPosition> positions = new List<BoardPosition>();

		if (player.id == 0) {
			for (int x = gameSettings.p1StartingBounds.minX; x < gameSettings.p1StartingBounds.maxX; x++) {
				for (int y = gameSettings.p1StartingBounds.minY; y < gameSettings.p1StartingBounds.maxY; y++) {
					positions.Add(new BoardPosition(x, y));
				}
			}
		} else if (player.id == 1) {
			for (int x = gameSettings.p2StartingBounds.minX; x < gameSettings.p2StartingBounds.maxX; x++) {
				for (int y = gameSettings.p2StartingBounds.minY; y < gameSettings.p2StartingBounds.maxY; y++) {
					positions.Add(new BoardPosition(x, y));
				}
			}
		}

		return positions;
	}

	public void OnGameStarted() {
		foreach (BoardEntity entity in GetEntities()) {
			entity.OnGameStarted();
		}
	}

	/// <summary>
	/// Rotates the position 180 degrees about the board centre: on a 13x9 board, (0,0) becomes
	/// (12,8) and (3,2) becomes (9,6).
	/// </summary>
	public BoardPosition SwapBoardPosition(BoardPosition boardPosition) {
		return new BoardPosition { x = this.width - 1 - boardPosition.x, y = this.length - 1 - boardPosition.y };
	}

	public BoardEntity GetP1CommandShip() {
		return p1BoardEntities.Find(obj => obj.type == BoardEntity.Type.COMMAND_SHIP);
	}

	public BoardEntity GetP2CommandShip() {
		return p2BoardEntities.Find(obj => obj.type == BoardEntity.Type.COMMAND_SHIP);
	}

	/// <summary>
	/// Returns null both for an empty tile and for a tile shared by two or more entities.
	/// </summary>
	public BoardEntity GetBoardEntityByPosition(BoardPosition position) {
		List<BoardEntity> possibleEntities = GetBoardEntitiesByPosition(position);
		if (possibleEntities.Count == 1) {
			return possibleEntities[0];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Built on GetEntities, so dead entities and those flagged aiIsBeingIgnored are never
	/// returned.
	/// </summary>
	public List<BoardEntity> GetBoardEntitiesByPosition(BoardPosition position) {
		return GetEntities().FindAll(ent => {
			return ent.position == position;
		});
	}
	
	public BoardEntity GetBoardEntityByPositionAndPlayer(BoardPosition position, Player player) {
		List<BoardEntity> possibleEntities = GetBoardEntitiesByPositionAndPlayer(position, player);
		if (possibleEntities.Count == 1) {
			return possibleEntities[0];
		} else {
			return null;
		}
	}
	
	public List<BoardEntity> GetBoardEntitiesByPositionAndPlayer(BoardPosition position, Player player) {
		return GetEntities().FindAll(ent => {
			return ent.position == position && ent.owner == player;
		});
	}

	/// <summary>
	/// Builds a fresh list on every call, with neutrals first, then player 1, then player 2,
	/// keeping only entities that are alive and not flagged aiIsBeingIgnored. Lookups by position,
	/// uid and type all go through this list.
	/// </summary>
	public List<BoardEntity> GetEntities() {
		List<BoardEntity> entities = new List<BoardEntity>();
		entities.AddRange(neutralBoardEntities.FindAll(ent => {
			return ent.IsAlive() && !ent.aiIsBeingIgnored;
		}));
		entities.AddRange(p1BoardEntities.FindAll(ent => {
			return ent.IsAlive() && !ent.aiIsBeingIgnored;
		}));
		entities.AddRange(p2BoardEntities.FindAll(ent => {
			return ent.IsAlive() && !ent.aiIsBeingIgnored;
		}));
		
		return entities;
	}
	
	/// <summary>
	/// Unfiltered: includes dead and flagged entities, which is why PostPopulateFromJSON uses it.
	/// </summary>
	public List<BoardEntity> GetAllEntities() {
		List<BoardEntity> entities = new List<BoardEntity>();
		entities.AddRange(neutralBoardEntities);
		entities.AddRange(p1BoardEntities);
		entities.AddRange(p2BoardEntities);

		return entities;
	}
	
	/// <summary>
	/// Filters on IsAlive only, so entities flagged aiIsBeingIgnored are still included here.
	/// </summary>
	public List<BoardEntity> GetBoardEntitiesByPlayer(Player player) {
		if (player.id == 0) {
			return p1BoardEntities.FindAll(ent => {
				return ent.IsAlive();
			});
		}
		if (player.id == 1) {
			return p2BoardEntities.FindAll(ent => {
				return ent.IsAlive();
			});
		}
		return neutralBoardEntities.FindAll(ent => {
			return ent.IsAlive();
		});
	}
	
	/// <summary>
	/// Searches dead entities too; neutral ids are not reachable because any other playerId returns
	/// null.
	/// </summary>
	public BoardEntity GetEntityById(int playerId, int entityId) {
		if (playerId == 0) {
			return p1BoardEntities.Find(obj => obj.id == entityId);
		}
		if (playerId == 1) {
			return p2BoardEntities.Find(obj => obj.id == entityId);
		}
		
		return null;
	}
	
	/// <summary>
	/// Goes through GetEntities, so dead or flagged entities are not found by uid.
	/// </summary>
	public BoardEntity GetEntityByUId(int entityUId) {
		return GetEntities().Find(obj => obj.GetUId() == entityUId);
	}
	
	public bool IsBoardEntityTypeAtPosition(BoardEntity.Type type, BoardPosition position) {
		return GetBoardEntitiesByPosition(position).Exists(ent => {
			return ent.type == type;
		});
	}

	/// <summary>
	/// Positions are listed column by column: every y for x = 0, then x = 1, and so on.
	/// </summary>
	public List<BoardPosition> GetAllBoardPositions() {
		List<BoardPosition> allBoardPositions = new List<BoardPosition>();
		
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < length; y++) {
				allBoardPositions.Add(new BoardPosition(x, y));
			}
		}

		return allBoardPositions;
	}

	/// <summary>
	/// Returns up to four in-board neighbours: a corner tile gets 2, an edge tile 3.
	/// </summary>
	public List<BoardPosition> GetOrthogonalSurroundingPositions(BoardPosition position) {
		List<BoardPosition> surroundingPositions = new List<BoardPosition>();
		
		List<BoardPosition> dirList = new List<BoardPosition> {
			new BoardPosition(1, 0),
			new BoardPosition(-1, 0),
			new BoardPosition(0, -1),
			new BoardPosition(0, +1)
		};

		foreach (BoardPosition dir in dirList) {
			BoardPosition checkPos = position + dir;
			if (checkPos.x >= 0 && checkPos.x < width && checkPos.y >= 0 && checkPos.y < length) {
				surroundingPositions.Add(checkPos);
			}
		}

		return surroundingPositions;
	}

	/// <summary>
	/// The key is x * length + y; on a board of length 9, (3,2) maps to 29. The position must be on
	/// the board, or the lookup fails.
	/// </summary>
	public List<BoardPosition> GetSurroundingPositions(BoardPosition position) {
		return surroundingBoardPositionCache[position.x * length + position.y];
	}

	/// <summary>
	/// Stores the eight-neighbourhood, diagonals included, clipped to the board: a corner keeps 3
	/// neighbours, an edge tile 5 and an inner tile 8.
	/// </summary>
	private void CreateSurroundPositionCache() {
		List<BoardPosition> allBoardPositions = GetAllBoardPositions();
		int positionCnt = allBoardPositions.Count;
		for (int i = 0; i < positionCnt; i++) {
			BoardPosition position = allBoardPositions[i];
			List<BoardPosition> surroundingPositions = new List<BoardPosition>();
			
			for (int x = -1; x <= 1; x++) {
				for (int y = -1; y <= 1; y++) {
					if (x != 0 || y != 0) {
						BoardPosition checkPos = new BoardPosition(position.x + x, position.y + y);
						if (checkPos.x >= 0 && checkPos.x < width && checkPos.y >= 0 && checkPos.y < length) {
							surroundingPositions.Add(checkPos);
						}
					}
				}
			}
			
			surroundingBoardPositionCache.Add(position.x * length + position.y, surroundingPositions);
		}
	}

	public bool IsValidBoardPosition(BoardPosition position) {
		return position.x >= 0 && position.x < width && position.y >= 0 && position.y < length;
	}

	/// <summary>
	/// Uses GetBoardEntityByPosition, so a black hole sharing its tile with another entity yields
	/// null there and is not counted.
	/// </summary>
	public List<BoardEntity> GetSurroundingBlackHoles(BoardPosition position) {
		List<BoardEntity> blackHoles = new List<BoardEntity>();
		List<BoardPosition> surroundingPositions = GetSurroundingPositions(position);
		int positionCnt = surroundingPositions.Count;
		for (int i = 0; i < positionCnt; i++) {
			BoardEntity possibleBlackHole = GetBoardEntityByPosition(surroundingPositions[i]);
			if (possibleBlackHole != null && possibleBlackHole.type == BoardEntity.Type.BLACK_HOLE) {
				blackHoles.Add(possibleBlackHole);
			}
		}

		return blackHoles;
	}

	/// <summary>
	/// Uses the four orthogonal directions in standardDirList.
	/// </summary>
	public List<BoardPosition> GetValidAdjacentRowPositions(BoardEntity boardEntity, BoardPosition pos, int range, bool ignoreOwnFighters) {
		return GetValidAdjacentRowPositions(boardEntity, pos, range, ignoreOwnFighters, standardDirList);
	}

	/// <summary>
	/// From pos, walks each direction up to range steps and collects reachable or attackable tiles.
	/// An empty tile is added and the walk continues. An enemy tile is added if CanAttack accepts
	/// its distance, and it ends the direction. Own or neutral blockers end the direction without
	/// being added, except for the passes noted below. Leaving the board also ends it. Range 3 to
	/// the right from (2,4) checks (3,4), (4,4) and (5,4).
	/// </summary>
	public List<BoardPosition> GetValidAdjacentRowPositions(BoardEntity boardEntity, BoardPosition pos, int range, bool ignoreOwnFighters, List<BoardPosition> dirList) {
		List<BoardPosition> foundPositions = new List<BoardPosition>();

		int dirListCnt = dirList.Count;
		for (int i = 0; i < dirListCnt; i++) {
			BoardPosition dir = dirList[i];
			int j = 1;
			bool isValidDir = true;
			for (; j <= range && isValidDir; j++) {
				BoardPosition checkPos = pos + (dir * j);
				if (checkPos.x >= 0 && checkPos.x < width && checkPos.y >= 0 && checkPos.y < length) {
					// is there  another boardEntity here?
					List<BoardEntity> possibleBoardEntities = GetBoardEntitiesByPosition(checkPos);
					// For a shared tile, only an enemy-owned entity there can make it a target;
					// the direction ends either way.
					if (possibleBoardEntities.Count > 1) {
						// there is one entity, that is out of the attack range of our attacked entity.
						// so we can attack the one who is in attack range, instead.
						BoardEntity enemyBoardEntity = possibleBoardEntities.Find(ent => { return ent.owner != null && ent.owner != boardEntity.owner; });
						if (enemyBoardEntity != null && boardEntity.CanAttack(BoardPosition.Distance(enemyBoardEntity.position, pos))) {
							foundPositions.Add(checkPos);
						}

						isValidDir = false;
					} else if (possibleBoardEntities.Count == 1) {
						BoardEntity possibleBoardEntity = possibleBoardEntities[0];
						if (possibleBoardEntity.owner != null) {
							// Own minefields let a light fighter pass, and ignoreOwnFighters lets
							// own fighters be passed; any other own entity blocks the tile without
							// adding it.
							if (possibleBoardEntity.owner == boardEntity.owner) {
								// LightFighters can ignore Minefields 
								if (boardEntity.type == BoardEntity.Type.LIGHT_FIGHTER && possibleBoardEntity.IsMinefield()) {
								} else if (ignoreOwnFighters && possibleBoardEntity.IsFighter()) {
								} else {
									isValidDir = false;
								}
							} else {
								// visible Minefields are ignored by LightFighters
								if (!(boardEntity.type == BoardEntity.Type.LIGHT_FIGHTER && possibleBoardEntity.IsMinefield() && possibleBoardEntity.CanPlayerSee(boardEntity.owner))) {
									// we can attack this entity -> flag as true
									if (boardEntity.CanAttack(BoardPosition.Distance(possibleBoardEntity.position, pos))) {
										foundPositions.Add(checkPos);
									}
									
									isValidDir = false;
								}
							}
						} else {
							// An entity with no owner (neutral) blocks the direction and is never
							// a target.
							isValidDir = false;
						}
					} else {
						// here is no one, count up for next tile
						if (boardEntity.type == BoardEntity.Type.NEGASPHERE) {
							List<BoardPosition> surroundingPositions = GetSurroundingPositions(checkPos);
							if (surroundingPositions.Exists(checkPos2 => { return IsBoardEntityTypeAtPosition(BoardEntity.Type.BLACK_HOLE, checkPos2); })) {
								continue;
							}
						}

						foundPositions.Add(checkPos);
					}
				} else {
					// position exceeds the board size, break
					isValidDir = false;
				}
			}
		}

		return foundPositions;
	}

	/// <summary>
	/// Syncs only player 1 and 2 entities, matching them by id; neutrals are left as they are. When
	/// an id has no match, null is passed on.
	/// </summary>
	public void PopulateFromOtherBoard(Board otherBoard) {
		foreach (BoardEntity entity in p1BoardEntities) {
			entity.PopulateFromOtherBoardEntity(otherBoard.p1BoardEntities.Find(obj => obj.id == entity.id));
		}
		
		foreach (BoardEntity entity in p2BoardEntities) {
			entity.PopulateFromOtherBoardEntity(otherBoard.p2BoardEntities.Find(obj => obj.id == entity.id));
		}
	}

	/// <summary>
	/// Updates the existing entities in place by id instead of replacing the lists, then runs
	/// PostPopulateFromJSON. Tiles and size are untouched. The keys match those written by
	/// ExportBoard.
	/// </summary>
	public void ImportBoard(JSONWrapper json) {
		List<BoardEntity> importedNeutralBoardEntities = json.GetList<BoardEntity>("neutralEntities");
		List<BoardEntity> importedP1BoardEntities = json.GetList<BoardEntity>("p1Entities");
		List<BoardEntity> importedP2BoardEntities = json.GetList<BoardEntity>("p2Entities");

		foreach (BoardEntity neutralBoardEntity in neutralBoardEntities) {
			neutralBoardEntity.PopulateFromOtherBoardEntity(importedNeutralBoardEntities.Find(obj => obj.id == neutralBoardEntity.id));
		}

		foreach (BoardEntity entity in p1BoardEntities) {
			entity.PopulateFromOtherBoardEntity(importedP1BoardEntities.Find(obj => obj.id == entity.id));
		}
		
		foreach (BoardEntity entity in p2BoardEntities) {
			entity.PopulateFromOtherBoardEntity(importedP2BoardEntities.Find(obj => obj.id == entity.id));
		}

		PostPopulateFromJSON();
	}

	/// <summary>
	/// Writes only the three entity lists; width, length and tiles are left out, unlike
	/// ConvertToJSON.
	/// </summary>
	public string ExportBoard() {
		JSONWrapper wrapper = new JSONWrapper();

		wrapper.Put("neutralEntities", neutralBoardEntities);
		wrapper.Put("p1Entities", p1BoardEntities);
		wrapper.Put("p2Entities", p2BoardEntities);

		return wrapper.ConvertToJSON();
	}

	/// <summary>
	/// Tiles are placed by their own stored position, so a position missing from the list stays
	/// null. The entity lists are replaced outright, and neither the neighbour cache nor
	/// gameSettings is rebuilt here.
	/// </summary>
	public virtual void PopulateFromJSON(JSONWrapper json) {
		Debug.Log("---json:" + json);

		width = json.GetInt("width", 0);
		length = json.GetInt("length", 0);
		List<BoardTile> tileList = new List<BoardTile>();
		json.Get("tiles", ref tileList);
		this.tiles = new BoardTile[width, length];
		for (int i = 0; i < tileList.Count; i++) {
			BoardTile boardTile = tileList[i];
			this.tiles[boardTile.position.x, boardTile.position.y] = boardTile;
		}
			
		neutralBoardEntities = json.GetList<BoardEntity>("neutralEntities");
		p1BoardEntities = json.GetList<BoardEntity>("p1Entities");
		p2BoardEntities = json.GetList<BoardEntity>("p2Entities");
	}
	
	/// <summary>
	/// Visits every entity from GetAllEntities, dead ones included.
	/// </summary>
	public virtual void PostPopulateFromJSON() {
		List<BoardEntity> entities = GetAllEntities();
		
		for (int i = 0; i < entities.Count; i++) {
			entities[i].PostPopulateFromJSON();
		}
	}

	/// <summary>
	/// Uses the same keys that PopulateFromJSON reads, so its output can be loaded back by it.
	/// </summary>
	public virtual string ConvertToJSON() {
		JSONWrapper wrapper = new JSONWrapper();

		wrapper.Put("width", width);
		wrapper.Put("length", length);
		wrapper.Put("tiles", tiles);
		wrapper.Put("neutralEntities", neutralBoardEntities);
		wrapper.Put("p1Entities", p1BoardEntities);
		wrapper.Put("p2Entities", p2BoardEntities);

		return wrapper.ConvertToJSON();
	}
}
