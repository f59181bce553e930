/*
 * Drives one board tile's grid image from four separate render states: base, path, selected and
 * hover. Each setter stores only a changed value and then calls CustomUpdate, which picks a
 * texture by priority: path state first, then base state combined with selection and hover, with a
 * corner variant for corner tiles. Corner tiles are then rotated, and the tile is moved to the
 * front or back of its siblings. Reset clears every state plus the debug AI display, while
 * SoftReset keeps the base state. The static helpers map the local player's id 0 to P1 variants
 * and any other id to P2.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoardTileRender : MonoBehaviour {
	/// <summary>
	/// Owner or placement role of the tile, used only when no path state is set;
	/// P1PlacementOccupied, P2PlacementOccupied and Neutral leave whatever texture was last
	/// assigned.
	/// </summary>
	public enum BaseState {
		None,
		P1,
		P1Placement,
		P2,
		P2Placement,
		Neutral,
		P1PlacementOccupied,
		P2PlacementOccupied,
		AISelected
	}

	public enum SelectedState {
		Unselected,
		Selected
	}

	public enum HoverState {
		None,
		Hover
	}

	/// <summary>
	/// Any value other than None overrides the base state when the texture is chosen.
	/// </summary>
	public enum PathState {
		None,
		Valid,
		Invalid,
		P1Set,
		P2Set
	}

	public Material highlight_Selected;
	public Material highlight_P1;
	public Material highlight_P2;
	public Material highlight_Hover;
	public Material highlight_HoverEmpty;
	public Material highlight_SetPath;
	public Material highlight_Invalid;

	/// <summary>
	/// Image whose texture UpdateBaseState swaps; PopulateDebugAIMove also changes its colour
	/// alpha.
	/// </summary>
	public RawImage gridImage;
	public Texture2D mainTxr;
	/// <summary>
	/// Each ...CnrTxr field pairs with the field just before it and is chosen instead of it when
	/// the bound tile's corner is not None.
	/// </summary>
	public Texture2D mainCnrTxr;
	public Texture2D p1PlacementAvailableTxr;
	public Texture2D p1PlacementAvailableCnrTxr;
	public Texture2D p1PlacementAvailableHoverTxr;
	public Texture2D p1PlacementAvailableHoverCnrTxr;
	public Texture2D p1HoverTxr;
	public Texture2D p1HoverCnrTxr;
	public Texture2D p1SelectedTxr;
	public Texture2D p1SelectedCnrTxr;
	public Texture2D p2PlacementAvailableTxr;
	public Texture2D p2PlacementAvailableCnrTxr;
	public Texture2D p2PlacementAvailableHoverTxr;
	public Texture2D p2PlacementAvailableHoverCnrTxr;
	public Texture2D p2HoverTxr;
	public Texture2D p2HoverCnrTxr;
	public Texture2D p2SelectedTxr;
	public Texture2D p2SelectedCnrTxr;
	public Texture2D aiSelectedTxr;
	public Texture2D aiSelectedCnrTxr;
	public Texture2D pathValidTxr;
	public Texture2D pathValidCnrTxr;
	public Texture2D pathValidHoverTxr;
	public Texture2D pathValidHoverCnrTxr;
	public Texture2D p1PathTxr;
	public Texture2D p1PathCnrTxr;
	public Texture2D p2PathTxr;
	public Texture2D p2PathCnrTxr;
	/// <summary>
	/// Neighbour markers switched on by SetPathState and switched off only by Reset and SoftReset.
	/// </summary>
	public GameObject blackHoleE;
	public GameObject blackHoleW;
	public GameObject blackHoleN;
	public GameObject blackHoleS;
	public event Action<BoardTileRender> onHighlightChanged;

	public BoardTile boardTile { get; private set; }
	/// <summary>
	/// Null for selection tiles initialised with no BoardTile.
	/// </summary>
	public BoardPosition boardPosition { get { return (boardTile == null) ? null : boardTile.position; } }

	// Render states
	public BaseState baseState { get; private set; }
	public PathState pathState { get; private set; }
	public SelectedState selectedState { get; private set; }
	public HoverState hoverState { get; private set; }

	/// <summary>
	/// Returns P1 when the local player's id is 0 and P2 for any other id; the four helpers below
	/// follow the same rule.
	/// </summary>
	public static BaseState GetMyBaseState() {
		return ( Player.me.id == 0 ? BaseState.P1 : BaseState.P2 );
	}

	public static BaseState GetOpponentBaseState() {
		return ( Player.me.id == 0 ? BaseState.P2 : BaseState.P1 );
	}

	public static BaseState GetMyBasePlacementState() {
		return ( Player.me.id == 0 ? BaseState.P1Placement : BaseState.P2Placement );
	}

	public static BaseState GetMyBasePlacementOccupiedState() {
		return ( Player.me.id == 0 ? BaseState.P1PlacementOccupied : BaseState.P2PlacementOccupied );
	}

	public static PathState GetMyPathState() {
		return ( Player.me.id == 0 ? PathState.P1Set : PathState.P2Set );
	}

    /// <summary>
    /// Binds the tile, which may be null for a selection tile, and clears all states, so a reused
    /// tile starts from the plain texture.
    /// </summary>
    public void Init(BoardTile boardTile)
	{
		this.boardTile = boardTile;
		Reset();
	}

	/// <summary>
	/// True for selection tiles created with Init(null), and for a bound tile that has no position.
	/// </summary>
	public bool IsPreSelection() {
		return ( boardTile == null || boardTile.position == null );
	}

	/// <summary>
	/// Setting the current value again skips the redraw.
	/// </summary>
	public void SetBaseState(BaseState state) {
		if ( baseState != state ) {
			baseState = state;
            CustomUpdate();
		}
	}

	// blackHoleDirections is a list of positions relative to this tile which are black holes (such as (0, 1) or (-1, 0))
	// Note that the PathState will still show, so either only call this when doing black hole path rendering, or
	// explicitly call .Reset() on all tiles after.
	public void SetPathState(PathState pathState, List<BoardPosition> blackHoleDirections = null) {
		// Markers are handled only when the path state actually changes, so passing directions
		// with an unchanged state shows nothing. Only the four unit offsets are matched, and any
		// other offset is ignored; for example (0, 1) shows the S marker and (-1, 0) shows the W
		// marker.
		if ( this.pathState != pathState ) {
			this.pathState = pathState;
			
			// Black hole rendering
			if ( blackHoleDirections != null ) {
				for ( int i = 0; i < blackHoleDirections.Count; i++ ) {
					BoardPosition pos = blackHoleDirections [i];
					if ( pos.x == 0 && pos.y == 1 ) {
						blackHoleS.SetActive( true );
					} else if ( pos.x == 0 && pos.y == -1 ) {
						blackHoleN.SetActive(true);
					} else if ( pos.x == 1 && pos.y == 0 ) {
						blackHoleE.SetActive(true);
					} else if ( pos.x == -1 && pos.y == 0 ) {
						blackHoleW.SetActive(true);
					}
				}
			}
			
			CustomUpdate();
		}
	}

	public void SetSelectedState(SelectedState selectedState) {
		if ( this.selectedState != selectedState ) {
			this.selectedState = selectedState;
            CustomUpdate();
		}
	}

	public void SetHoverState(HoverState hoverState) {
		if ( this.hoverState != hoverState ) {
			this.hoverState = hoverState;
			CustomUpdate();
		}
	}

	/// <summary>
	/// The backing properties are assigned directly, so nothing is redrawn until the single
	/// CustomUpdate at the end.
	/// </summary>
	public void Reset() {
		baseState = BaseState.None;
		hoverState = HoverState.None;
		pathState = PathState.None;
        selectedState = SelectedState.Unselected;

		blackHoleE.SetActive( false );
		blackHoleW.SetActive( false );
		blackHoleN.SetActive( false );
		blackHoleS.SetActive( false );

		// Also restores white colour at full alpha, undoing any dimming from the debug AI display.
		ResetDebugAI();

		CustomUpdate();
	}
		
	/// <summary>
	/// Same as Reset except that baseState is kept and the debug AI text and colour are left as
	/// they are, so owner and placement highlighting survives.
	/// </summary>
	public void SoftReset() {
		hoverState = HoverState.None;
		pathState = PathState.None;
		selectedState = SelectedState.Unselected;

		blackHoleE.SetActive( false );
		blackHoleW.SetActive( false );
		blackHoleN.SetActive( false );
		blackHoleS.SetActive( false );

		CustomUpdate();
	}

	/// <summary>
	/// Single redraw entry point used by every setter and reset.
	/// </summary>
	public void CustomUpdate() {
		UpdateBaseState();
	}

	// Update board base state - if anything new adds a black hole to this, update BoardTileRender.Reset()
	void UpdateBaseState() {
		// Highest priority is path state override
		if ( pathState == PathState.Valid ) {
			// These path branches read boardTile.corner without a null check, so they need a bound
			// tile. For example, Valid plus Hover on a corner tile gives pathValidHoverCnrTxr.
			gridImage.texture = hoverState == BoardTileRender.HoverState.Hover ? (
				boardTile.corner == BoardTile.Corner.None ? pathValidHoverTxr : pathValidHoverCnrTxr 
			) : (
				boardTile.corner == BoardTile.Corner.None ? pathValidTxr : pathValidCnrTxr 
			);
		} else if ( pathState == PathState.Invalid ) {
			// Invalid shows the same plain texture as an unhighlighted tile.
			gridImage.texture = boardTile.corner == BoardTile.Corner.None ? mainTxr : mainCnrTxr;
		} else if ( pathState == PathState.P1Set ) {
			gridImage.texture = boardTile.corner == BoardTile.Corner.None ? p1PathTxr : p1PathCnrTxr;
		} else if ( pathState == PathState.P2Set ) {
			gridImage.texture = boardTile.corner == BoardTile.Corner.None ? p2PathTxr : p2PathCnrTxr;
		} else {
			// Base state unaffected by hover state
			switch ( baseState ) {
				// All the CNRs are the same out of the four corners for each state
				case BaseState.None:
					// A null tile always gets the non-corner main texture.
					gridImage.texture = boardTile == null ? mainTxr : (boardTile.corner == BoardTile.Corner.None ? mainTxr : mainCnrTxr);
					break;
				
				case BaseState.P1:
					// Selected takes precedence over Hover, and with neither the tile falls back
					// to the plain texture; for example, Hover on a corner tile gives
					// p1HoverCnrTxr.
					gridImage.texture = selectedState == SelectedState.Selected ? (
						boardTile != null && boardTile.corner != BoardTile.Corner.None ? p1SelectedCnrTxr : p1SelectedTxr 
					) : 
						(hoverState == HoverState.Hover ? 
							boardTile != null && boardTile.corner != BoardTile.Corner.None ? p1HoverCnrTxr : p1HoverTxr 
						: 
							boardTile != null && boardTile.corner != BoardTile.Corner.None ? mainCnrTxr : mainTxr
						);
					break;
				case BaseState.P1Placement:
					// The test here is corner == None, so a null tile fails it and gets the corner
					// variant, unlike the P1 case, where a null tile gets the non-corner texture.
					gridImage.texture = hoverState == HoverState.Hover ?
						(boardTile != null && boardTile.corner == BoardTile.Corner.None ? p1PlacementAvailableHoverTxr : p1PlacementAvailableHoverCnrTxr) :
						(boardTile != null && boardTile.corner == BoardTile.Corner.None ? p1PlacementAvailableTxr : p1PlacementAvailableCnrTxr);
					break;
				// No assignment: the previous texture stays.
				case BaseState.P1PlacementOccupied:
					break;
				case BaseState.P2:
					gridImage.texture = selectedState == SelectedState.Selected ? (
						boardTile != null && boardTile.corner != BoardTile.Corner.None ? p2SelectedCnrTxr : p2SelectedTxr 
					) : 
						(hoverState == HoverState.Hover ? 
							boardTile != null && boardTile.corner != BoardTile.Corner.None ? p2HoverCnrTxr : p2HoverTxr 
						: 
							boardTile != null && boardTile.corner != BoardTile.Corner.None ? mainCnrTxr : mainTxr
						);
					break;
				case BaseState.P2Placement:
					gridImage.texture = hoverState == HoverState.Hover ?
						(boardTile != null && boardTile.corner == BoardTile.Corner.None ? p2PlacementAvailableHoverTxr : p2PlacementAvailableHoverCnrTxr) :
						(boardTile != null && boardTile.corner == BoardTile.Corner.None ? p2PlacementAvailableTxr : p2PlacementAvailableCnrTxr);
					break;
				case BaseState.P2PlacementOccupied:
					break;
				case BaseState.Neutral:
					break;
				case BaseState.AISelected:
					// Hover and selection have no effect on the AI-selected texture.
					gridImage.texture = boardTile != null && boardTile.corner != BoardTile.Corner.None ? aiSelectedCnrTxr : aiSelectedTxr;
					break;
			}
		}

		// Rotation is applied after the texture so a corner texture always has its corner's
		// orientation.
		UpdateCornerTexture();
		// HACK: This shouldn't be controlled by an if, but for now we go by it
		if ( gridImage.texture == mainTxr ) {
			transform.SetAsFirstSibling();
		} else {
			transform.SetAsLastSibling();
		}		
	}

	void Update ()
	{
	}

	/// <summary>
	/// Selection tiles have no BoardTile and keep their rotation; a tile whose corner is None is
	/// left unrotated because no case matches.
	/// </summary>
	void UpdateCornerTexture()
	{
		if(null == boardTile)
		return;

			switch (boardTile.corner) {
				case BoardTile.Corner.TopLeft: 
					gridImage.transform.localRotation = Quaternion.Euler (90, 180, 0);
				break;
				case BoardTile.Corner.BottomLeft: 
					gridImage.transform.localRotation = Quaternion.Euler (90, 90, 0);
				break;
				case BoardTile.Corner.TopRight:
					gridImage.transform.localRotation = Quaternion.Euler (90, 270, 0);
				break;
				case BoardTile.Corner.BottomRight: 
					gridImage.transform.localRotation = Quaternion.Euler (90, 0, 0);
				break;
			}
	}

	#region DEBUG AI
	public TMP_Text debugAiThreat;
	public TMP_Text debugAiDanger;
	public TMP_Text debugAiMove;

	/// <summary>
	/// Writes three lines: estimated defence, subsequent danger and subsequent attacking potential;
	/// then attacking power, defending power and the entity's immediate danger; then the move
	/// weight in red. Every tile value is indexed by the entity, so the entity must have an entry
	/// in each.
	/// </summary>
	public void PopulateDebugAIMove(BoardEntity boardEntity, TurnAction turnAction) {
		debugAiMove.text =  boardTile.aiEstimatedDefence[boardEntity].ToString("0.0") + "/" + boardTile.aiSubsequentDanger[boardEntity].ToString("0.0") + "/" + boardTile.aiSubsequentAttackingPotential[boardEntity].ToString("0.0") + "\n" + 
							boardTile.aiAttackingPower[boardEntity].ToString("0.0") + "/" + boardTile.aiDefendingPower[boardEntity].ToString("0.0") + "/" + boardEntity.aiImmediateDanger.ToString("0.0") + "\n<color=red><size=16>" + turnAction.aiWeight.ToString("0.0") + "</size></color>";
		
		Color color = gridImage.color;
		// Alpha is 0.2 plus a quarter of the weight, capped at 1; for example, weight 2 gives 0.7,
		// and weight 4 gives 1.2, which is clamped to 1.
		color.a = 0.2f + turnAction.aiWeight / 4f;
		if ( color.a > 1 ) {
			color.a = 1;
		}
		gridImage.color = color;
	}

	/// <summary>
	/// Color.white also resets alpha to 1.
	/// </summary>
	public void ResetDebugAI() {
		debugAiMove.text = string.Empty;
		gridImage.color = Color.white;
	}
	#endregion
	#region DEBUG
	public void DebugLog() {
		Debug.Log("pathState:" + pathState + ", baseState:" + baseState + ", hoverState:" + hoverState);
	}
	#endregion

	#region ToString
	/// <summary>
	/// An unbound tile has a null boardPosition, which is concatenated as an empty string.
	/// </summary>
	public override string ToString () {
		return "BoardTileRender " + boardPosition + " base: " + baseState + ", path: " + pathState + ", selectedState: " + selectedState + ", hoverState: " + hoverState;
	}
	#endregion
}
