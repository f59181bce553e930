/*
 * Keeps pools of prefab instances (menu rows, board tiles, axis labels, ship panels, ship items
 * and seven explosion kinds) so screens reuse objects rather than creating them, and maps each
 * character to its avatar texture. Awake sets the static instance, builds the avatar lookup and
 * creates every pool empty. CreateCache must run afterwards to fill each pool with its fixed count
 * of instances, all parented under this object. Tiles, labels, ship panels and explosions are
 * checked out by GetNext methods, which move an item from the public free list to a private taken
 * list, and they come back through the Reset methods. Game rows, resolution rows and ship items
 * have no taken list: callers use the public list directly, and the Reset methods hide and
 * reparent them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Networking.Match;
using static AI;
using UnityEngine.Networking;


public class AssetsManager : MonoBehaviour
{
	/// <summary>
	/// Static handle assigned in Awake; if two managers exist, the one whose Awake ran last is the
	/// one every caller reaches.
	/// </summary>
	public static AssetsManager instance;
	public ExistingGameRow existingGameRowPrefab;
	public BoardTileRender boardTilePrefab;
	public BoardAxisLabelRender boardAxisLabelPrefab;
	public GamePlayerShipsPanel shipsPanelPrefab;
	public ResolutionRow resolutionRowPrefab;
	public AvailableShipItem availableShipItemPrefab;
	/// <summary>
	/// Seven separate explosion prefabs, each with its own pool size, free list, taken list and
	/// Get/Reset methods below.
	/// </summary>
	public GameObject explosion1Prefab, explosion2Prefab, explosion3Prefab, explosion4Prefab, explosion5Prefab, explosion6Prefab, explosion7Prefab;
	/// <summary>
	/// Inspector-filled pairs that Awake copies into characterAvatarsDict; the list itself is not
	/// read again after that.
	/// </summary>
	public List<CharacterAvatar> characterAvatars;

	private int NUM_GAME_ROWS = 100;

	/// <summary>
	/// Every cached game row, in use or not; a row counts as in use while its GameObject is active,
	/// which is the only test ResetExistingGameRows applies.
	/// </summary>
	public List<ExistingGameRow> existingGameRows
	{
		get; private set;
	}


	/// <summary>
	/// Tiles handed out by GetNextExistingBoardTile and not yet returned. While callers use only
	/// the Get and Reset methods, each tile sits in exactly one of this list and
	/// existingBoardTiles.
	/// </summary>
	private List<BoardTileRender> takenBoardTiles = new List<BoardTileRender>();
	/// <summary>
	/// Fixed pool size: nothing adds tiles after CreateCache, so a 151st GetNextExistingBoardTile
	/// before ResetExistingBoardTiles finds an empty list and the index throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private int NUM_BOARD_TILES = 150;

	/// <summary>
	/// Free tiles, taken from the front by GetNextExistingBoardTile and appended to by
	/// ResetExistingBoardTiles.
	/// </summary>
	public List<BoardTileRender> existingBoardTiles
	{
		get; private set;
	}


	/// <summary>
	/// Axis labels follow the same taken/free split as board tiles, with a pool of 25.
	/// </summary>
	private List<BoardAxisLabelRender> takenBoardAxisLabels = new List<BoardAxisLabelRender>();
	private int NUM_BOARD_AXIS_LABELS = 25;

	public List<BoardAxisLabelRender> existingBoardAxisLabels
	{
		get; private set;
	}


	private List<GamePlayerShipsPanel> takenShipPanels = new List<GamePlayerShipsPanel>();
	private int NUM_SHIP_PANELS = 20;

	public List<GamePlayerShipsPanel> existingShipPanels
	{
		get; private set;
	}



	/// <summary>
	/// No taken list: resolution rows are used straight from existingResolutionRows and returned by
	/// ResetExistingResolutionRows.
	/// </summary>
	private int NUM_RESOLUTION_ROWS = 50;

	public List<ResolutionRow> existingResolutionRows
	{
		get; private set;
	}



	/// <summary>
	/// Ship items are likewise used straight from the public list; ResetAvailableShipItems hides
	/// all 15 whether or not they were in use.
	/// </summary>
	private int NUM_AVAILABLE_SHIP_ITEMS = 15;

	public List<AvailableShipItem> existingAvailableShipItems
	{
		get; private set;
	}


	/// <summary>
	/// Explosion kinds 1 to 7 repeat this pattern: a taken list, a small pool size and a free list.
	/// </summary>
	private List<GameObject> takenExplosions1 = new List<GameObject>();
	private int NUM_EXPLOSIONS_1 = 3;

	public List<GameObject> existingExplosions1
	{
		get; private set;
	}


	private List<GameObject> takenExplosions2 = new List<GameObject>();
	private int NUM_EXPLOSIONS_2 = 3;

	public List<GameObject> existingExplosions2
	{
		get; private set;
	}


	private List<GameObject> takenExplosions3 = new List<GameObject>();
	/// <summary>
	/// Kind 3 keeps only two instances, so a third GetNextExistingExplosion3 before any of them is
	/// returned throws.
	/// </summary>
	private int NUM_EXPLOSIONS_3 = 2;

	public List<GameObject> existingExplosions3
	{
		get; private set;
	}


	private List<GameObject> takenExplosions4 = new List<GameObject>();
	private int NUM_EXPLOSIONS_4 = 3;

	public List<GameObject> existingExplosions4
	{
		get; private set;
	}


	private List<GameObject> takenExplosions5 = new List<GameObject>();
	private int NUM_EXPLOSIONS_5 = 3;

	public List<GameObject> existingExplosions5
	{
		get; private set;
	}


	private List<GameObject> takenExplosions6 = new List<GameObject>();
	private int NUM_EXPLOSIONS_6 = 3;

	public List<GameObject> existingExplosions6
	{
		get; private set;
	}


	private List<GameObject> takenExplosions7 = new List<GameObject>();
	private int NUM_EXPLOSIONS_7 = 3;

	public List<GameObject> existingExplosions7
	{
		get; private set;
	}


				/// <summary>
				/// Filled from characterAvatars in Awake; Dictionary.Add throws if the list names
				/// the same character twice, which stops the rest of Awake.
				/// </summary>
				private Dictionary<Character, Texture2D> characterAvatarsDict = new Dictionary<Character, Texture2D>();
				/// <summary>
				/// Serializable so Unity shows and saves the characterAvatars entries in the
				/// inspector.
				/// </summary>
				[Serializable]
				public class CharacterAvatar{
					public Character character;
					public Texture2D texture;
				}

	/// <summary>
	/// Only prepares state: no pooled instances exist until CreateCache runs, and CreateCache needs
	/// the lists created here.
	/// </summary>
	private void Awake()
	{
		instance = this;

		foreach(var ca in characterAvatars){
			characterAvatarsDict.Add(ca.character, ca.texture);
		}

		// Pools start empty; CreateCache adds without checking the current count, so calling it
		// twice doubles every pool.
		existingGameRows = new List<ExistingGameRow>();
		existingBoardTiles = new List<BoardTileRender>();
		existingBoardAxisLabels = new List<BoardAxisLabelRender>();
		existingShipPanels= new List<GamePlayerShipsPanel>();
		existingResolutionRows = new List<ResolutionRow>();
		existingAvailableShipItems = new List<AvailableShipItem>();
		existingExplosions1 = new List<GameObject>();
		existingExplosions2 = new List<GameObject>();
		existingExplosions3 = new List<GameObject>();
		existingExplosions4 = new List<GameObject>();
		existingExplosions5 = new List<GameObject>();
		existingExplosions6 = new List<GameObject>();
		existingExplosions7 = new List<GameObject>();
	}

	/// <summary>
	/// Fills each pool with its NUM_ count through CustomInstantiate, e.g. 100 game rows, 150 board
	/// tiles and 3 of each explosion kind except kind 3 with 2. Each instance is parented under
	/// this manager, where it stays until a caller takes it.
	/// </summary>
	public void CreateCache()
	{
		for (int i = 0; i < NUM_GAME_ROWS; i++)
		{
			ExistingGameRow newItem = this.CustomInstantiate(existingGameRowPrefab, false);
			newItem.transform.SetParent(transform);
			existingGameRows.Add(newItem);
		}

		for (int i = 0; i < NUM_BOARD_TILES; i++)
		{
			BoardTileRender newItem = this.CustomInstantiate(boardTilePrefab, false);
			newItem.transform.SetParent(transform);
			existingBoardTiles.Add(newItem);
		}

		for (int i = 0; i < NUM_BOARD_AXIS_LABELS; i++)
		{
			BoardAxisLabelRender newItem = this.CustomInstantiate(boardAxisLabelPrefab, false);
			newItem.transform.SetParent(transform);
			existingBoardAxisLabels.Add(newItem);
		}

		for (int i = 0; i < NUM_RESOLUTION_ROWS; i++)
		{
			ResolutionRow newItem = this.CustomInstantiate(resolutionRowPrefab, false);
			newItem.transform.SetParent(transform);
			existingResolutionRows.Add(newItem);
		}

		for (int i = 0; i < NUM_SHIP_PANELS; i++)
		{
			GamePlayerShipsPanel newItem = this.CustomInstantiate(shipsPanelPrefab, false);
			newItem.transform.SetParent(transform);
			existingShipPanels.Add(newItem);
		}

		for (int i = 0; i < NUM_AVAILABLE_SHIP_ITEMS; i++)
		{
			AvailableShipItem newItem = this.CustomInstantiate(availableShipItemPrefab, false);
			newItem.transform.SetParent(transform);
			existingAvailableShipItems.Add(newItem);
		}

		for (int i = 0; i < NUM_EXPLOSIONS_1; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion1Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions1.Add(newItem);
		}
		
		for (int i = 0; i < NUM_EXPLOSIONS_2; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion2Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions2.Add(newItem);
		}			

		for (int i = 0; i < NUM_EXPLOSIONS_3; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion3Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions3.Add(newItem);
		}
		
		for (int i = 0; i < NUM_EXPLOSIONS_4; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion4Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions4.Add(newItem);
		}
		
		for (int i = 0; i < NUM_EXPLOSIONS_5; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion5Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions5.Add(newItem);
		}
		
		for (int i = 0; i < NUM_EXPLOSIONS_6; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion6Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions6.Add(newItem);
		}
		
		for (int i = 0; i < NUM_EXPLOSIONS_7; i++)
		{
			GameObject newItem = this.CustomInstantiate(explosion7Prefab, false);
			newItem.transform.SetParent(transform);
			existingExplosions7.Add(newItem);
		}		
	}

	/// <summary>
	/// Only active rows are reset, hidden and reparented back under the manager; inactive rows are
	/// taken as already free and left alone.
	/// </summary>
	public void ResetExistingGameRows()
	{
		for (int i = 0, mc = existingGameRows.Count; i < mc; i++)
		{
			ExistingGameRow m = existingGameRows[i];
			if(m.gameObject.activeSelf) {
				m.Reset();
				m.gameObject.SetActive(false);
				m.transform.SetParent(transform);
			}
		}

	}

	public void ResetExistingResolutionRows()
	{
		for (int i = 0, mc = existingResolutionRows.Count; i < mc; i++)
		{
			ResolutionRow m = existingResolutionRows[i];
			if(m.gameObject.activeSelf) {
				m.Reset();
				m.gameObject.SetActive(false);
				m.transform.SetParent(transform);
			}
		}
	}


	/// <summary>
	/// Unlike the two row resets, this skips the activeSelf test, so every item is reset and
	/// hidden, used or not.
	/// </summary>
	public void ResetAvailableShipItems()
	{
		for (int i = 0, mc = existingAvailableShipItems.Count; i < mc; i++)
		{
			AvailableShipItem m = existingAvailableShipItems[i];
			m.Reset();
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
		}
	}

	/// <summary>
	/// Takes from the front of the free list and records the tile as taken. Nothing here activates
	/// or places the tile; that is left to the caller.
	/// </summary>
	public BoardTileRender GetNextExistingBoardTile()
	{
		BoardTileRender p = existingBoardTiles[0];
		existingBoardTiles.RemoveAt(0);
		takenBoardTiles.Add(p);
		return p;
	}

	/// <summary>
	/// Hides each taken tile, reparents it under the manager and appends it after the tiles still
	/// free.
	/// </summary>
	public void ResetExistingBoardTiles()
	{
		for (int i = 0, mc = takenBoardTiles.Count; i < mc; i++)
		{
			BoardTileRender m = takenBoardTiles[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingBoardTiles.Add(m);
		}
		// Cleared after the loop rather than during it, so the index walk over takenBoardTiles
		// stays valid.
		takenBoardTiles.Clear();
	}

	/// <summary>
	/// Same take and return steps as the board tile pair, for axis labels.
	/// </summary>
	public BoardAxisLabelRender GetNextExistingBoardAxisLabel()
	{
		BoardAxisLabelRender p = existingBoardAxisLabels[0];
		existingBoardAxisLabels.RemoveAt(0);
		takenBoardAxisLabels.Add(p);
		return p;
	}

	public void ResetExistingBoardAxisLabels()
	{
		for (int i = 0, mc = takenBoardAxisLabels.Count; i < mc; i++)
		{
			BoardAxisLabelRender m = takenBoardAxisLabels[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingBoardAxisLabels.Add(m);
		}
		takenBoardAxisLabels.Clear();
	}

	/// <summary>
	/// Same take and return steps again, for ship panels, with a pool of 20.
	/// </summary>
	public GamePlayerShipsPanel GetNextExistingShipPanel()
	{
		GamePlayerShipsPanel p = existingShipPanels[0];
		existingShipPanels.RemoveAt(0);
		takenShipPanels.Add(p);
		return p;
	}

	public void ResetExistingShipPanels()
	{
		for (int i = 0, mc = takenShipPanels.Count; i < mc; i++)
		{
			GamePlayerShipsPanel m = takenShipPanels[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingShipPanels.Add(m);
		}
		takenShipPanels.Clear();
	}


	/// <summary>
	/// Explosion getters follow the board tile pattern, one free and one taken list per kind.
	/// </summary>
	public GameObject GetNextExistingExplosion1()
	{
		GameObject p = existingExplosions1[0];
		existingExplosions1.RemoveAt(0);
		takenExplosions1.Add(p);
		return p;
	}

	public void ResetExistingExplosions1()
	{
		for (int i = 0, mc = takenExplosions1.Count; i < mc; i++)
		{
			GameObject m = takenExplosions1[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions1.Add(m);
		}
		takenExplosions1.Clear();
	}	

	/// <summary>
	/// Returns a single explosion instead of the whole kind. List.Remove drops only the first match
	/// and returns false if the object is absent, but the object is appended to the free list
	/// either way, so pass only an explosion from GetNextExistingExplosion1 and only once.
	/// </summary>
	public void ResetExplosion1(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions1.Remove(explosion);
		existingExplosions1.Add(explosion);
	}

	public GameObject GetNextExistingExplosion2()
	{
		GameObject p = existingExplosions2[0];
		existingExplosions2.RemoveAt(0);
		takenExplosions2.Add(p);
		return p;
	}

	public void ResetExistingExplosions2()
	{
		for (int i = 0, mc = takenExplosions2.Count; i < mc; i++)
		{
			GameObject m = takenExplosions2[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions2.Add(m);
		}
		takenExplosions2.Clear();
	}	

	/// <summary>
	/// Single return for kind 2, with the same once-only rule as ResetExplosion1.
	/// </summary>
	public void ResetExplosion2(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions2.Remove(explosion);
		existingExplosions2.Add(explosion);
	}

	public GameObject GetNextExistingExplosion3()
	{
		GameObject p = existingExplosions3[0];
		existingExplosions3.RemoveAt(0);
		takenExplosions3.Add(p);
		return p;
	}

	public void ResetExistingExplosions3()
	{
		for (int i = 0, mc = takenExplosions3.Count; i < mc; i++)
		{
			GameObject m = takenExplosions3[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions3.Add(m);
		}
		takenExplosions3.Clear();
	}	

	public void ResetExplosion3(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions3.Remove(explosion);
		existingExplosions3.Add(explosion);
	}

	public GameObject GetNextExistingExplosion4()
	{
		GameObject p = existingExplosions4[0];
		existingExplosions4.RemoveAt(0);
		takenExplosions4.Add(p);
		return p;
	}

	public void ResetExistingExplosions4()
	{
		for (int i = 0, mc = takenExplosions4.Count; i < mc; i++)
		{
			GameObject m = takenExplosions4[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions4.Add(m);
		}
		takenExplosions4.Clear();
	}	

	public void ResetExplosion4(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions4.Remove(explosion);
		existingExplosions4.Add(explosion);
	}

	public GameObject GetNextExistingExplosion5()
	{
		GameObject p = existingExplosions5[0];
		existingExplosions5.RemoveAt(0);
		takenExplosions5.Add(p);
		return p;
	}

	public void ResetExistingExplosions5()
	{
		for (int i = 0, mc = takenExplosions5.Count; i < mc; i++)
		{
			GameObject m = takenExplosions5[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions5.Add(m);
		}
		takenExplosions5.Clear();
	}	

	public void ResetExplosion5(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions5.Remove(explosion);
		existingExplosions5.Add(explosion);
	}

	public GameObject GetNextExistingExplosion6()
	{
		GameObject p = existingExplosions6[0];
		existingExplosions6.RemoveAt(0);
		takenExplosions6.Add(p);
		return p;
	}

	public void ResetExistingExplosions6()
	{
		for (int i = 0, mc = takenExplosions6.Count; i < mc; i++)
		{
			GameObject m = takenExplosions6[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions6.Add(m);
		}
		takenExplosions6.Clear();
	}	

	public void ResetExplosion6(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions6.Remove(explosion);
		existingExplosions6.Add(explosion);
	}

	public GameObject GetNextExistingExplosion7()
	{
		GameObject p = existingExplosions7[0];
		existingExplosions7.RemoveAt(0);
		takenExplosions7.Add(p);
		return p;
	}

	public void ResetExistingExplosions7()
	{
		for (int i = 0, mc = takenExplosions7.Count; i < mc; i++)
		{
			GameObject m = takenExplosions7[i];
			m.gameObject.SetActive(false);
			m.transform.SetParent(transform);
			existingExplosions7.Add(m);
		}
		takenExplosions7.Clear();
	}	

	public void ResetExplosion7(GameObject explosion)
	{
		explosion.transform.SetParent(transform);
		explosion.gameObject.SetActive(false);
		takenExplosions7.Remove(explosion);
		existingExplosions7.Add(explosion);
	}

	/// <summary>
	/// Returns every taken explosion of all seven kinds; explosions already returned one by one are
	/// no longer in the taken lists and are not touched again.
	/// </summary>
	public void ResetExistingExplosions()
	{
		ResetExistingExplosions1();
		ResetExistingExplosions2();
		ResetExistingExplosions3();
		ResetExistingExplosions4();
		ResetExistingExplosions5();
		ResetExistingExplosions6();
		ResetExistingExplosions7();
	}



	/// <summary>
	/// TryGetValue leaves texture null for a character missing from characterAvatars, so callers
	/// get null rather than an exception.
	/// </summary>
	public Texture2D GetCharacterAvatar(Character character){
		Texture2D texture = null;
		characterAvatarsDict.TryGetValue(character, out texture);
		return texture;
	}
}
