/*
 * Models one piece on the game board: a ship, hazard or planet. It holds the piece's type, owner,
 * visibility state and positions, and derives its rules (move range, power, what it may do) from
 * the type through switches. Move generation reads the shared Game.instance board and current
 * turn. GetPossibleActionMoves yields next steps from a square, and GetAllPossibleMoveTurnActions
 * wraps first steps into MOVE turn actions and chains black-hole slingshots recursively. Cheat and
 * game-over reveals keep flags so they can be undone for entities they found hidden. JSON loading
 * sets ownerId only, and PostPopulateFromJSON must follow to resolve the owner from it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BoardEntity : IJSONEncodable, IJSONEntity
{
	/// <summary>
	/// Values are cast to and from int under JSON key "t", so reordering or inserting values
	/// changes what stored numbers mean; _NONE falls to the default branch of every switch below.
	/// </summary>
	public enum Type
	{
		BLACK_HOLE,
		MINEFIELD,
		NEGASPHERE,
		COMMAND_SHIP,
		LIGHT_FIGHTER,
		HEAVY_FIGHTER,
		CARRIER,
		BATTLE_CRUISER,
		DREADNOUGHT,
		DOOMSTAR,
        PLANET,
		SEARCHER,
        TRANS_SHIP,
        WORMHOLE_SHIP,
        LONG_LANCE,
        MOBILE_MINEFIELD,
		QUANTUM_SHIP,		
		_NONE
	}

	/// <summary>
	/// Cast to int under JSON key "s", so the order of values matters for stored data.
	/// </summary>
	public enum State
	{
		VISIBLE,
		HIDDEN,
		DESTROYED,
        SELECTION
	}

	public enum PowerType 
	{
		ATTACK,
		DEFENCE
	}

	/// <summary>
	/// EstimatePowerByAI returns this for a visible minefield unless the opponent is a light
	/// fighter or carrier, far above the largest GetPower value of 8.
	/// </summary>
	public const int AI_MINEFIELD_POWER = 999;

	public Type type { get; private set; }
	public State state { get; private set; }
	public int id { get; private set; }
	public Player owner { get; private set; }
	/// <summary>
	/// The type constructor sets this to the same value as position and Clone copies it; nothing
	/// else here changes it.
	/// </summary>
	public BoardPosition preselectedPosition { get; private set; }
	public BoardPosition position { get; private set; }
	/// <summary>
	/// Snapshot written by StoreOriginalPosition and restored by ResetToOriginalPosition; resetting
	/// before any snapshot sets position to null.
	/// </summary>
	public BoardPosition originalPosition { get; private set; }
	/// <summary>
	/// Captured in OnGameStarted; OnAIProcessTurn compares position against it with == to decide
	/// whether the entity has moved.
	/// </summary>
	public BoardPosition startingPosition { get; private set; }
	/// <summary>
	/// Init falls back to (0, -1) when no direction is given; saved under JSON key "d".
	/// </summary>
	public BoardPosition direction { get; private set; }

	//only boardentity which is selected and revealed during gameplay is the fighter possessing cloaking device related cards
	public bool isKnownFighter { get; private set;}
	/// <summary>
	/// Holds the owner's id between PopulateFromJSON and PostPopulateFromJSON; -99 is also the
	/// default read when "oId" is absent.
	/// </summary>
	private int ownerId = -99;


	/// <summary>
	/// True only while the visible state comes from CheatReveal; any later Reveal clears it so
	/// CheatHide leaves the entity visible.
	/// </summary>
	private bool isCheatReveal;
	/// <summary>
	/// Set by GameOverReveal when it uncovered a hidden entity; Reveal does not clear it.
	/// </summary>
	private bool isGameOverReveal;

    //AI
    public bool aiIsBeingIgnored;
	public float aiThreatToAI;
	public float aiImmediateDanger;
	public bool aiHasMoved;
	/// <summary>
	/// Added to the average unknown power in EstimatePowerByAI and changed each OnAIProcessTurn;
	/// ResetAI leaves it untouched, so it keeps accumulating over the game.
	/// </summary>
	private float aiUnknownPowerOffset;

	/// <summary>
	/// Clone builds its copy through this constructor plus an object initializer.
	/// </summary>
	public BoardEntity () { }

	/// <summary>
	/// id, owner and direction stay unset until Init is called.
	/// </summary>
	public BoardEntity (Type type, BoardPosition position = null, State state = State.HIDDEN)
	{
		this.type = type;
		this.position = this.preselectedPosition = position;
		this.state = state;
	}

	/// <summary>
	/// Copies only id, type, state, position, preselectedPosition and owner; direction, the stored
	/// positions, ownerId, reveal flags and AI fields start at their defaults on the copy.
	/// </summary>
	public BoardEntity Clone ()
	{
		return new BoardEntity {
			id = this.id,
			type = this.type,
			state = this.state,
			position = this.position,
			preselectedPosition = this.preselectedPosition,
			owner = this.owner,
		};
	}

	public void Init (int id, Player owner = null, BoardPosition position = null, BoardPosition direction = null, State state = State.HIDDEN)
	{
		this.id = id;

		// A null owner or position leaves any earlier value in place, but state and direction are
		// always overwritten.
		if (owner != null)
			this.owner = owner;
		if (position != null)
			this.position = position;

		this.direction = direction != null ? direction : new BoardPosition (0, -1);
		this.state = state;
	}

	public void SetOwner (Player owner)
	{
		this.owner = owner;
	}

	/// <summary>
	/// Packs owner and id into one number: owner id 1 with entity id 2 gives (1+1)*100 + (2+1) =
	/// 203; with no owner, id 2 gives 3.
	/// </summary>
	public int GetUId () {
		return (owner != null ? (owner.id + 1) * 100 : 0) + (id + 1);
	}

	public bool IsAlive ()
	{
        return state != State.DESTROYED;
	}

	/// <summary>
	/// PLANET counts as a command ship here.
	/// </summary>
	public bool IsCommandShip () {
		return this.type == Type.COMMAND_SHIP || this.type == Type.PLANET;
	}

	public bool IsFighter ()
	{
		return this.type == Type.HEAVY_FIGHTER || this.type == Type.LIGHT_FIGHTER;
	}

	public bool IsMinefield ()
	{
		return this.type == Type.MINEFIELD || this.type == Type.MOBILE_MINEFIELD;
	}

	/// <summary>
	/// Only the static MINEFIELD is listed; MOBILE_MINEFIELD is not revealed by this check.
	/// </summary>
	public bool ShouldRevealUnderSearch ()
	{
		return this.type == Type.MINEFIELD || this.type == Type.COMMAND_SHIP || this.type == Type.PLANET || this.type == Type.BLACK_HOLE;
	}

	public bool CanBeTransported ()
	{
		return this.type == Type.COMMAND_SHIP || this.type == Type.LIGHT_FIGHTER || this.type == Type.HEAVY_FIGHTER || this.type == Type.CARRIER || this.type == Type.BATTLE_CRUISER || this.type == Type.DREADNOUGHT;
	}

	/// <summary>
	/// PLANET, and every type without a case in GetMoveRange (black hole, minefield, wormhole ship,
	/// _NONE), get range 0 and so cannot move.
	/// </summary>
	public bool CanMove () {
		return GetMoveRange() > 0;
	}

	/// <summary>
	/// A quantum ship attacks only at distance 1 or less; a mobile minefield never attacks at any
	/// distance.
	/// </summary>
	public bool CanAttack (int dist)
	{
		if (dist > 1 && type == Type.QUANTUM_SHIP) {
			return false;
		}

		return type != Type.MOBILE_MINEFIELD;
	}

	public bool CanSlingshot ()
	{
		return type != Type.MOBILE_MINEFIELD;
	}

	public bool CanActivate ()
	{
		return type == Type.SEARCHER;
	}

	
	/// <summary>
	/// The DevTools flag overrides everything; otherwise the owner always sees its own pieces and
	/// others see only VISIBLE ones.
	/// </summary>
	public bool CanPlayerSee (Player player) {
		if (DevTools.isShowOppositionEntities) {
			return true;
		}

		return state == BoardEntity.State.VISIBLE || player == owner;
	}

	/// <summary>
	/// Entities without an owner keep their state; owned ones are forced hidden when play begins.
	/// </summary>
	public void OnGameStarted () {
        if (owner != null)
		    state = State.HIDDEN;

		startingPosition = position;
	}

	public void StoreOriginalPosition () {
		originalPosition = position;
	}

	public void ResetToOriginalPosition () {
		position = originalPosition;
	}

	public void SetPosition (BoardPosition position)
	{
		this.position = position;
	}

	public void SetDirection (BoardPosition direction)
	{
		this.direction = direction;
	}

	public bool Reveal ()
	{
        // DESTROYED and SELECTION also count as not visible, so revealing from them returns true.
        bool wasHidden = this.state != State.VISIBLE;
		state = State.VISIBLE;
		isCheatReveal = false;

		return wasHidden;
	}

	public bool Hide ()
	{
        // Returns true for any state other than HIDDEN, including DESTROYED, which Hide then
        // replaces with HIDDEN.
        bool wasVisible = this.state != State.HIDDEN;
		state = State.HIDDEN;

		return wasVisible;
	}

	public void SetToKnownFighter () {
		isKnownFighter = true;
	}

	public void CheatReveal ()
	{
		bool wasHidden = state == State.HIDDEN;
		this.Reveal ();
		// Must follow Reveal, which resets isCheatReveal to false; setting the flag first would
		// lose it.
		isCheatReveal = wasHidden;
	}

	public void CheatHide ()
	{
		// Hides only when CheatReveal itself uncovered the entity and no ordinary Reveal has
		// happened since.
		if (isCheatReveal) {
			this.Hide ();
		}
	}

	public void GameOverReveal ()
	{
		bool wasHidden = state == State.HIDDEN;
		this.Reveal ();
		// Recorded after Reveal for the same reason as in CheatReveal, though Reveal leaves this
		// flag alone.
		isGameOverReveal = wasHidden;
	}

	public void GameOverUnreveal ()
	{
		if (isGameOverReveal) {
			this.Hide ();
		}
	}

	/// <summary>
	/// Reads owner.name for the log line, then clears position along with marking the entity
	/// destroyed.
	/// </summary>
	public void Destroy ()
	{
		Debug.Log("DESTROYED[" + owner.name + "][" + this.GetName () + "]");
		state = State.DESTROYED;
		position = null;
	}

	/// <summary>
	/// Uses a fixed range of 1 whatever the type and does not ignore own fighters, giving
	/// single-step end positions only.
	/// </summary>
	public List<TurnActionMove> GetUnknownPossibleActionMoves ()
	{
		var actionMoves = new List<TurnActionMove>();

		int moveRange = 1;
		var validPositions = Game.instance.board.GetValidAdjacentRowPositions(this, this.position, moveRange, false);
		for (int i = 0, n = validPositions.Count; i < n; i++)
		{
			actionMoves.Add(new TurnActionMove { endPosition = validPositions[i] });
		}

		return actionMoves;
	}
		
	/// <summary>
	/// Each first step becomes a MOVE action with one sub-move, followed by every black-hole chain
	/// that can extend it; the result therefore holds plain and slingshot variants side by side.
	/// </summary>
	public List<TurnAction> GetAllPossibleMoveTurnActions (bool ignoreOwnFighters = false)
	{
		List<TurnAction> turnActions = new List<TurnAction>();
		
		var turnActionMoves = GetPossibleActionMoves(ignoreOwnFighters);
		for (int i = 0, n = turnActionMoves.Count; i < n; i++)
		{
			var actionMove = turnActionMoves[i];
			
			var mainTurnAction = new TurnAction()
			{
				type = TurnAction.Type.MOVE,
				startPosition = this.position,
				boardEntity = this,
				targetPosition = actionMove.endPosition,
				subMoves = new List<TurnActionMove>() {actionMove}
			};
			turnActions.Add(mainTurnAction);

			// A fresh set per first step; within that step's recursion the set is shared, so a
			// black hole used on one branch is also skipped by branches explored after it.
			var blackHolesUsed = new HashSet<BoardEntity>();
			var extraTurnActions = new List<TurnAction>();
			GetSubsequentBlackHoleMoves(extraTurnActions, mainTurnAction, actionMove.endPosition, blackHolesUsed);
			turnActions.AddRange(extraTurnActions);
		}

		return turnActions;
	}
		
	/// <summary>
	/// Depth-first recursion: each slingshot from the current square clones the action, appends a
	/// sub-move tagged with the black hole's UId, and recurses from the landing square.
	/// </summary>
	private void GetSubsequentBlackHoleMoves (List<TurnAction> extraTurnActions, TurnAction mainTurnAction, BoardPosition currentPosition, HashSet<BoardEntity> blackHolesUsed)
	{
		// Chaining stops after a retreat, for a type that cannot slingshot, or when the current
		// square holds any entity or any entity of Player.me's opponent.
		if (!mainTurnAction.subMoves [mainTurnAction.subMoves.Count - 1].isRetreat && 
			this.CanSlingshot () && 
			Game.instance.board.GetBoardEntitiesByPosition (currentPosition).Count == 0 && 
			Game.instance.board.GetBoardEntitiesByPositionAndPlayer (currentPosition, Player.me.GetOpponent ()).Count == 0)
		{					
			var surroundingPositions = Game.instance.board.GetSurroundingPositions (currentPosition);
			for (int i = 0, n = surroundingPositions.Count; i < n; i++)
			{
				var surroundingPosition = surroundingPositions[i];
				// Looks up the entity at the neighbour with a null player argument, then requires
				// it to be a BLACK_HOLE not yet in the set.
				var entity = Game.instance.board.GetBoardEntityByPositionAndPlayer (surroundingPosition, null);
				if (entity != null && entity.type == Type.BLACK_HOLE && !blackHolesUsed.Contains(entity))
				{
					var slingshotPositions = GetBlackHoleMovePositions (currentPosition, entity.position);
					for (int j = 0, n2 = slingshotPositions.Count; j < n2; j++)
					{
						var slingshotPosition = slingshotPositions[j];
						// The clone is added before recursing, so a shorter chain always precedes
						// its extensions in the list.
						var newTurnAction = mainTurnAction.Clone ();
						extraTurnActions.Add (newTurnAction);
						newTurnAction.subMoves.Add (
							new TurnActionMove () {
								endPosition = slingshotPosition,
								blackHoleUId = entity.GetUId ()
							}
						);
						blackHolesUsed.Add (entity);
						GetSubsequentBlackHoleMoves (extraTurnActions, newTurnAction, slingshotPosition, blackHolesUsed);
					}
				}
			}
		}
	}

	public List<TurnActionMove> GetPossibleActionMoves (bool ignoreOwnFighters = false)
	{
		return GetPossibleActionMoves (ignoreOwnFighters, null, this.position);
	}
		
	/// <summary>
	/// Three cases: a light fighter on a minefield square, a fighter whose square holds exactly two
	/// entities for its owner (retreat only), and everything else.
	/// </summary>
	public List<TurnActionMove> GetPossibleActionMoves (bool ignoreOwnFighters, TurnAction turnAction, BoardPosition fromPosition, bool shouldCalcAll = false)
	{
		var actionMoves = new List<TurnActionMove>();

		if (type == Type.LIGHT_FIGHTER && Game.instance.board.GetBoardEntitiesByPosition (fromPosition).FindAll ((BoardEntity ent) => {
			return ent.IsMinefield ();
		}).Count > 0) {
			if (Game.instance.currentTurn != null) {
				var entityTurnActions = Game.instance.currentTurn.actions.FindAll ((TurnAction action) => {
					return action.boardEntityId == this.id;
				});

				if (entityTurnActions.Count > 0) {
					// A passed turnAction takes precedence; otherwise the entity's last action
					// this turn, matched by boardEntityId, supplies the path.
					var latestTurnAction = turnAction == null ? entityTurnActions [entityTurnActions.Count - 1] : turnAction;
					BoardPosition prevPos = null;

					// The previous square is the end of the second-last sub-move, or the action's
					// start when it has a single sub-move.
					if (latestTurnAction.subMoves.Count > 1) {        
						prevPos = latestTurnAction.subMoves [latestTurnAction.subMoves.Count - 2].endPosition;
					} else {
						prevPos = latestTurnAction.startPosition;
					}

					// Direction of arrival onto fromPosition; e.g. moving from (2,5) to (2,4)
					// gives (0,-1) if ToDirection reduces the difference to a unit step.
					var dir = (fromPosition - prevPos).ToDirection ();
					int moveRange = GetMoveRange ();

					if (moveRange > 0) {
						// The arrival direction is handed to GetValidAdjacentRowPositions in its
						// direction list, so the offered squares depend on which way the fighter
						// came in.
						var invalidPositions = new List<BoardPosition> () { dir };
						var validPositions = Game.instance.board.GetValidAdjacentRowPositions (this, fromPosition, moveRange, false, invalidPositions);
						foreach (BoardPosition pos in validPositions) {
							actionMoves.Add(new TurnActionMove { endPosition = pos });
						}
					} 

					// With no onward move, the fighter backs out along the way it came: from (2,4)
					// with dir (0,-1) it tries (2,5), (2,6) and so on.
					if (actionMoves.Count == 0) {
						BoardPosition retreatPosition = fromPosition;
						// The loop stops at the first empty square or at the first position
						// IsValidBoardPosition rejects, and that position is what gets returned.
						do {
							retreatPosition -= dir;
						} while (Game.instance.board.IsValidBoardPosition (retreatPosition) && Game.instance.board.GetBoardEntitiesByPosition (retreatPosition).Count > 0);
						actionMoves.Add(new TurnActionMove { endPosition = retreatPosition, isRetreat = true });
					}
				} else {
					// Logged only on the local player's turn; on other turns the empty list is
					// returned silently.
					if (Game.instance.currentTurnPlayerId == Player.me.id) {
						Debug.LogError("This should not happen, we have a Light Fighter on a Minefield but no previous TurnSequences");
					}
				}
			}
		} else if (this.IsFighter() && Game.instance.board.GetBoardEntitiesByPositionAndPlayer(fromPosition, this.owner).Count == 2) {
            //can only retreat
            var entityTurnActions = Game.instance.currentTurn.actions.FindAll(action => action.boardEntityId == this.id);
            if (entityTurnActions.Count > 0){
                // Unlike the minefield branch, any passed turnAction is not consulted here; the
                // last recorded action always supplies the arrival direction.
                var latestTurnAction = entityTurnActions [entityTurnActions.Count - 1];
                BoardPosition prevPos = null;
                
                if (latestTurnAction.subMoves.Count > 1)         
                    prevPos = latestTurnAction.subMoves[latestTurnAction.subMoves.Count-2].endPosition;
                else
                    prevPos = latestTurnAction.startPosition;
                
                var dir = (fromPosition - prevPos).ToDirection ();
                
                BoardPosition retreatPosition = fromPosition;
                do
                {
                    retreatPosition -= dir;
                } while (Game.instance.board.IsValidBoardPosition(retreatPosition) && Game.instance.board.GetBoardEntitiesByPosition(retreatPosition).Count > 0);
                    
                actionMoves.Add (new TurnActionMove { endPosition = retreatPosition, isRetreat = true });
            }
        } else {
            // Sub-moves of the action in progress decide the case: none means a fresh move, any
            // means only black-hole continuations are offered.
            var subMoves = new List<TurnActionMove>();
            if (Game.instance.currentTurnAction != null) {
                subMoves = Game.instance.currentTurnAction.subMoves;
            }

            // ignoreOwnFighters only affects this fresh-move path.
            if (subMoves.Count == 0) {
                int moveRange = GetMoveRange();
                if (moveRange > 0)
                {
                    var validPositions = Game.instance.board.GetValidAdjacentRowPositions(this, fromPosition, moveRange, ignoreOwnFighters);
                    for (int i = 0, n = validPositions.Count; i < n; i++)
                    {
                        actionMoves.Add(new TurnActionMove { endPosition = validPositions[i] });
                    }
                }
            } else {
                // Same conditions as GetSubsequentBlackHoleMoves: no retreat last, slingshot
                // allowed, and an empty landing square.
                if (!subMoves [subMoves.Count - 1].isRetreat && CanSlingshot () &&
                    Game.instance.board.GetBoardEntitiesByPosition (fromPosition).Count == 0 &&
                    Game.instance.board.GetBoardEntitiesByPositionAndPlayer (fromPosition, Player.me.GetOpponent ()).Count == 0) {

                    var surroundingPositions = Game.instance.board.GetSurroundingPositions (fromPosition);
                    for (int i = 0, n = surroundingPositions.Count; i < n; i++) {
                        var surroundingPosition = surroundingPositions [i];
                        var entities = Game.instance.board.GetBoardEntitiesByPosition (surroundingPosition);
                        // Only the first entity on each neighbouring square is checked, and reuse
                        // is tracked by Game across the current turn sequence rather than by a
                        // local set.
                        if (entities.Count > 0 && entities [0].type == Type.BLACK_HOLE && !Game.instance.HasCurrentTurnSequenceUsedBlackHole (this, entities [0])) {

                            var slingshotPositions = GetBlackHoleMovePositions (fromPosition, entities [0].position);
                            for (int j = 0, n2 = slingshotPositions.Count; j < n2; j++) {
                                var slingshotPosition = slingshotPositions [j];
                                actionMoves.Add (
                                    new TurnActionMove () {
                                        endPosition = slingshotPosition,
                                        blackHoleUId = entities [0].GetUId ()
                                    }
                                );
                            }
                        }
                    }
                }
            }
        }
		return actionMoves;
	}
	
	/// <summary>
	/// Minefields of both kinds show "M", a negasphere "N", a black hole nothing, and every other
	/// type its attack power.
	/// </summary>
	public string GetPowerIconLabel () {

		if (this.IsMinefield ()) {
			return "M";
		}

		if (this.type == Type.NEGASPHERE) {
			return "N";
		}

		if (this.type == Type.BLACK_HOLE) {
			return string.Empty;
		}

		return GetPower (BoardEntity.PowerType.ATTACK).ToString();
	}

	/// <summary>
	/// Picks the directions passed to GetValidAdjacentRowPositions from where the black hole lies
	/// relative to the entity, moving with the entity's own range.
	/// </summary>
	public List<BoardPosition> GetBlackHoleMovePositions (BoardPosition entityPosition, BoardPosition blackHolePosition) {
		int moveRange = GetMoveRange();

		var positions = new List<BoardPosition> ();
		var diffPos = blackHolePosition - entityPosition;
		// Same column: passes the two horizontal steps.
		if (diffPos.x == 0) {
			positions.AddRange (Game.instance.board.GetValidAdjacentRowPositions (this, entityPosition, moveRange, false, new List<BoardPosition> () {
				new BoardPosition (1, 0),
				new BoardPosition (-1, 0),
			}));
		} else if (diffPos.y == 0) {
			// Same row: passes the two vertical steps.
			positions.AddRange (Game.instance.board.GetValidAdjacentRowPositions (this, entityPosition, moveRange, false, new List<BoardPosition> () {
				new BoardPosition (0, 1),
				new BoardPosition (0, -1),
			}));
		} else {
			// Diagonal: passes the two axis parts of the offset; entity (3,3) and black hole (4,4)
			// give (1,0) and (0,1).
			positions.AddRange (Game.instance.board.GetValidAdjacentRowPositions (this, entityPosition, moveRange, false, new List<BoardPosition> () {
				new BoardPosition (diffPos.x, 0),
				new BoardPosition (0, diffPos.y),
			}));
		}

		return positions;
	}

	// Authoritative data is copied from the host
	// This is called from Board::PopulateFromOtherBoard, which is from when the client joins and the host sends over the board data
	public void PopulateFromOtherBoardEntity (BoardEntity otherBoardEntity)
	{
		// owner itself is not updated here; the copied ownerId takes effect only when
		// PostPopulateFromJSON runs.
		this.state = otherBoardEntity.state;
		this.position = otherBoardEntity.position;
		this.ownerId = otherBoardEntity.ownerId;
	}

	//used for second stage deployment so that we can know how many of each entity types we can choose from
	public static List<BoardEntityCollection> CreateBoardEntityCollections (List<BoardEntity> boardEntities)
	{
		var boardEntityCollections = new List<BoardEntityCollection> ();

		// Groups by type in first-seen order with a linear search per item: [LIGHT, LIGHT,
		// CARRIER] yields LIGHT×2 then CARRIER×1; an empty input gives an empty list.
		for (int i = 0; i < boardEntities.Count; i++) {
			var collection = boardEntityCollections.Find (col => col.boardEntityType == boardEntities [i].type);

			if (collection == null) {
				boardEntityCollections.Add (new BoardEntityCollection () {
					boardEntityType = boardEntities [i].type,
					quantity = 1
				});
			} else {
				collection.quantity++;
			}
		}

		return boardEntityCollections;
	}

	/// <summary>
	/// Types without a case (BLACK_HOLE, MINEFIELD, WORMHOLE_SHIP, _NONE) keep the initial 0.
	/// </summary>
	public int GetMoveRange ()
	{
		int range = 0;
		switch (type)
		{
		case Type.NEGASPHERE:
		case Type.COMMAND_SHIP:
		case Type.CARRIER:
		case Type.BATTLE_CRUISER:
		case Type.DREADNOUGHT:
		case Type.DOOMSTAR:
                range = 1;
			break;
		case Type.LIGHT_FIGHTER:
		case Type.HEAVY_FIGHTER:
			// Fighters get 100 squares, so the board rather than the range limits how far they go
			// in a row.
			range = 100;
			break;
		case Type.PLANET:
			range = 0;
			break;
		case Type.SEARCHER:
		case Type.TRANS_SHIP:
		case Type.LONG_LANCE:
		case Type.MOBILE_MINEFIELD:
				range = 1;
			break;
		case Type.QUANTUM_SHIP:
			range = 4;
			break;
		}
		return range;
	}

	/// <summary>
	/// powerType matters only for NEGASPHERE (7 attack, 0 defence) and MINEFIELD (0 attack, 8
	/// defence); MOBILE_MINEFIELD and _NONE fall to the default of 0.
	/// </summary>
	public int GetPower (PowerType powerType) {
		switch (type) {
		case Type.COMMAND_SHIP:
			return 1;
		case Type.LIGHT_FIGHTER:
			return 2;
		case Type.HEAVY_FIGHTER:
			return 3;
		case Type.CARRIER:
			return 4;
		case Type.BATTLE_CRUISER:
			return 5;
		case Type.DREADNOUGHT:
			return 6;
		case Type.DOOMSTAR:
			return 7;
		case Type.NEGASPHERE:
			return powerType == PowerType.ATTACK ? 7 : 0;
		case Type.PLANET:
			return 4;
		case Type.SEARCHER:
			return 3;
        case Type.TRANS_SHIP:
            return 3;
        case Type.WORMHOLE_SHIP:
            return 4;
        case Type.LONG_LANCE:
            return 2;
		case Type.QUANTUM_SHIP:
			return 5;						
		case Type.MINEFIELD:
			return powerType == PowerType.ATTACK ? 0 : 8;
		case Type.BLACK_HOLE:
			return 0;
		default:
			return 0;
		}
	}

	/// <summary>
	/// The same distance for every type.
	/// </summary>
	public int GetSearchDistance () {
        return 5;
	}

	/// <summary>
	/// Called once per AI turn; the offset changes on every call, so repeated calls within a turn
	/// apply the change again.
	/// </summary>
	public void OnAIProcessTurn () {
		//Grant additional unknown power for non-moving ships
		if (position == startingPosition) {
			// An unmoved entity drifts down 0.1 per call, so after 5 calls it is 0.5 below the
			// average.
			aiUnknownPowerOffset -= 0.1f;
		} else {
			//Grant power for destroyed ships
			int numDestroyedShips = Game.instance.board.GetAllEntities().FindAll (_ent => _ent.owner == owner && _ent.state == State.DESTROYED).Count;
			// Counts the owner's destroyed entities of any type: 0 adds 1, 2 adds 1/3, and 5 or
			// more add nothing.
			if (numDestroyedShips < 5) {
				aiUnknownPowerOffset += 1f / (numDestroyedShips + 1);
			}
		}
	}

	/// <summary>
	/// Hidden pieces are guessed, visible ones use their real power; DESTROYED and SELECTION take
	/// the visible path.
	/// </summary>
	public float EstimatePowerByAI (PowerType powerType, float avgUnknownPower, Type opposingBoardEntityType) {
		if (state == State.HIDDEN) {
			if (this.isKnownFighter) {
				return 3;
			} else {
				// avg 3.5 with offset -0.4 gives 3.1; an offset of -4 would go negative and is
				// lifted to the 0.1 floor.
				float estimatedPower = avgUnknownPower + aiUnknownPowerOffset;
				return Mathf.Max (estimatedPower, 0.1f);
			}
		} else {
			// A revealed minefield counts as powerless against a light fighter or carrier, and as
			// AI_MINEFIELD_POWER against anything else.
			if (this.IsMinefield ()) {
				if (opposingBoardEntityType == Type.LIGHT_FIGHTER || opposingBoardEntityType == Type.CARRIER) {
					return 0;
				} else {
					return AI_MINEFIELD_POWER;
				}
			} else {
				return GetPower (powerType);
			}
		}
	}

	/// <summary>
	/// Clears only the per-turn threat scores; aiUnknownPowerOffset, aiHasMoved and
	/// aiIsBeingIgnored keep their values.
	/// </summary>
	public void ResetAI () {
		aiThreatToAI = 0;
		aiImmediateDanger = 0;
	}

	public string GetName ()
	{
		return GetName(this.type);
	}

    /// <summary>
    /// Looks up the localized string for each type through I2 Localization; _NONE gets the fixed
    /// English fallback.
    /// </summary>
    public static string GetName (Type type)
    {
        switch (type) {
            case Type.COMMAND_SHIP:
                return I2.Loc.ScriptLocalization.Ships.Command_Ship;
            case Type.LIGHT_FIGHTER:
                return I2.Loc.ScriptLocalization.Ships.Light_Fighters;
            case Type.HEAVY_FIGHTER:
                return I2.Loc.ScriptLocalization.Ships.Heavy_Fighters;
            case Type.CARRIER:
                return I2.Loc.ScriptLocalization.Ships.Carrier;
            case Type.BATTLE_CRUISER:
                return I2.Loc.ScriptLocalization.Ships.Battle_Cruiser;
            case Type.DREADNOUGHT:
                return I2.Loc.ScriptLocalization.Ships.Dreadnought;
            case Type.NEGASPHERE:
                return I2.Loc.ScriptLocalization.Ships.Negasphere;
            case Type.BLACK_HOLE:
                return I2.Loc.ScriptLocalization.Ships.Black_Hole;
            case Type.MINEFIELD:
                return I2.Loc.ScriptLocalization.Ships.Minefield;
            case Type.PLANET:
                return I2.Loc.ScriptLocalization.Ships.Planet;
            case Type.SEARCHER:
                return I2.Loc.ScriptLocalization.Ships.Searcher;
            case Type.TRANS_SHIP:
                return I2.Loc.ScriptLocalization.Ships.Transport_Ship;
            case Type.WORMHOLE_SHIP:
                return I2.Loc.ScriptLocalization.Ships.Wormhole_Ship;
            case Type.LONG_LANCE:
                return I2.Loc.ScriptLocalization.Ships.Long_Lance;
		    case Type.MOBILE_MINEFIELD:
			    return I2.Loc.ScriptLocalization.Ships.Mobile_Minefield;
		    case Type.QUANTUM_SHIP:
			    return I2.Loc.ScriptLocalization.Ships.Quantum_Ship;
    		case Type.DOOMSTAR:
			    return I2.Loc.ScriptLocalization.Ships.Doomstar;
		    default:
                return "Unnamed Ship";
        }
    }

	public string GetDescription ()
	{
        return GetDescription(this.type);
	}
	
	/// <summary>
	/// WORMHOLE_SHIP returns an empty string instead of a localized entry; _NONE gets the fixed
	/// English fallback.
	/// </summary>
	public static string GetDescription (Type type) {
        switch (type) {
            case Type.COMMAND_SHIP:
                return I2.Loc.ScriptLocalization.Ships.Command_Ship_Info;
            case Type.LIGHT_FIGHTER:
                return I2.Loc.ScriptLocalization.Ships.Light_Fighter_Info;
            case Type.HEAVY_FIGHTER:
                return I2.Loc.ScriptLocalization.Ships.Heavy_Fighters_Info;
            case Type.CARRIER:
                return I2.Loc.ScriptLocalization.Ships.Carrier_Info;
            case Type.BATTLE_CRUISER:
                return I2.Loc.ScriptLocalization.Ships.Battle_Cruiser_Info;
            case Type.DREADNOUGHT:
                return I2.Loc.ScriptLocalization.Ships.Dreadnought_Info;
            case Type.NEGASPHERE:
                return I2.Loc.ScriptLocalization.Ships.Negasphere_Info;
            case Type.BLACK_HOLE:
                return I2.Loc.ScriptLocalization.Ships.Black_Hole_Info;
            case Type.MINEFIELD:
                return I2.Loc.ScriptLocalization.Ships.Minefield_Info;
            case Type.PLANET:
                return I2.Loc.ScriptLocalization.Ships.Planet_Info;
            case Type.SEARCHER:
                return I2.Loc.ScriptLocalization.Ships.Searcher_Info;
            case Type.TRANS_SHIP:
                return I2.Loc.ScriptLocalization.Ships.Transport_Ship_Info;
            case Type.WORMHOLE_SHIP:
                return string.Empty;
            case Type.LONG_LANCE:
                return I2.Loc.ScriptLocalization.Ships.Long_Lance_Info;
			case Type.MOBILE_MINEFIELD:
				return I2.Loc.ScriptLocalization.Ships.Mobile_Minefield_Info;
			case Type.QUANTUM_SHIP:
				return I2.Loc.ScriptLocalization.Ships.Quantum_Ship_Info;
			case Type.DOOMSTAR:
				return I2.Loc.ScriptLocalization.Ships.Doomstar_Info;
		    default:
                return "Ship description goes here";
        }		
	}

	/// <summary>
	/// COMMAND_SHIP shares the carrier's name; types without a case return an empty string.
	/// </summary>
	public string GetAttackSFX()
	{
        switch (type)
        {
            case Type.COMMAND_SHIP:
                return "Attack_Carrier";
            case Type.LIGHT_FIGHTER:
                return "Attack_LightFighter";
            case Type.HEAVY_FIGHTER:
                return "Attack_HeavyFighter";
            case Type.CARRIER:
                return "Attack_Carrier";
            case Type.BATTLE_CRUISER:
                return "Attack_Battleship";
            case Type.DREADNOUGHT:
                return "Attack_Dreadnaught";
            case Type.NEGASPHERE:
                return "Attack_Negasphere";
            case Type.MINEFIELD:
                return "Attack_Mine";
			case Type.DOOMSTAR:
				return "Attack_Doomstar";
            default:
                return string.Empty;
        }
	}

	/// <summary>
	/// COMMAND_SHIP shares the carrier's name and MINEFIELD the light fighters'; types without a
	/// case return an empty string.
	/// </summary>
	public string GetExplosionSFX()
	{
        switch (type)
        {
            case Type.COMMAND_SHIP:
                return "Explosion_Carrier";
            case Type.LIGHT_FIGHTER:
                return "Explosion_LightFighters";
            case Type.HEAVY_FIGHTER:
                return "Explosion_HeavyFighters";
            case Type.CARRIER:
                return "Explosion_Carrier";
            case Type.BATTLE_CRUISER:
                return "Explosion_Battleship";
            case Type.DREADNOUGHT:
                return "Explosion_Dreadnaught";
            case Type.NEGASPHERE:
                return "Explosion_Negasphere";
            case Type.MINEFIELD:
                return "Explosion_LightFighters";
			case Type.DOOMSTAR:
				return "Explosion_Doomstar";
            default:
                return string.Empty;
        }
	}

	public override string ToString ()
	{
		return (owner != null ? owner.name + "'s " : "No-one's ") + this.GetName () + " [ID:" + id + "][State:" + state + "][POS:" + position + "]";
	}

	#region IJSONEntity Implementation

	/// <summary>
	/// Sets ownerId but not owner; PostPopulateFromJSON has to run afterwards, once players exist
	/// in Game.instance.
	/// </summary>
	public virtual void PopulateFromJSON (JSONWrapper json) {
		this.type = (Type)json.GetInt ("t");
		this.state = (State)json.GetInt ("s");
		this.id = json.GetInt ("id");
		// Missing "oId" reads as -99, matching ConvertToJSON, which writes no key for an ownerless
		// entity.
		this.ownerId = json.GetInt ("oId", -99);

		this.position = json.Get<BoardPosition> ("p");
		this.direction = json.Get<BoardPosition> ("d");
		this.isKnownFighter = json.GetBool ("iKF", false);
	}

	/// <summary>
	/// Turns the stored ownerId into a Player; for an ownerless entity this looks up id -99.
	/// </summary>
	public void PostPopulateFromJSON () {
		this.owner = Game.instance.GetPlayerById (this.ownerId);
	}

	/// <summary>
	/// Writes only type, state, id, owner id, position, direction and the known-fighter flag;
	/// preselected, starting and original positions are not saved.
	/// </summary>
	public virtual string ConvertToJSON () {
		var json = new JSONWrapper ();

		json.Put ("t", (int)this.type);
		json.Put ("s", (int)this.state);
		json.Put ("id", this.id);
		if (this.owner != null) json.Put ("oId", this.owner.id);

		json.Put ("p", this.position);
		json.Put ("d", this.direction);
		json.Put ("iKF", this.isKnownFighter);
		return json.ConvertToJSON ();
	}

	#endregion IJSONEntity Implementation
}

//used for second stage deployment
public class BoardEntityCollection
{
	/// <summary>
	/// One entry per distinct type, built by CreateBoardEntityCollections together with how many
	/// entities of that type were passed in.
	/// </summary>
	public BoardEntity.Type boardEntityType;
	public int quantity;
}
