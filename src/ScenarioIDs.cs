/*
 * Gathers scenario identifiers as public static int fields, grouped by tens for each named series,
 * with 99 on its own and 101 to 105 marked as tests. None of them is -1, the value GameSettings
 * uses when no scenario is set.
 */
using UnityEngine;

public class ScenarioIDs
{
	public static int ADMIRAL_A 		= 0;
	public static int ADMIRAL_B 		= 1;
	public static int ADMIRAL_C 		= 2;
	public static int ADMIRAL_D 		= 3;

	public static int CAPTAIN_LONDI_A 	= 10;
	public static int CAPTAIN_LONDI_B 	= 11;

	public static int ALIEN_A 			= 20;
	public static int ALIEN_B 			= 21;

	public static int DANIEL_A 			= 30;
	public static int DANIEL_B 			= 31;
	public static int DANIEL_C 			= 32;

	public static int DANIEL_X 			= 99;

	public static int TEST_LIGHTFIGHTER_MINEFIELDS 	= 101; // test
	public static int TEST_NEGASPHERE_PLACEMENT 	= 102; // test
	public static int TEST_DEFAULT 					= 103; // test
	public static int TEST_ALL_SHIPS 				= 104; // test
	public static int TEST_AI_1 					= 105; // test

	public ScenarioIDs ()
	{
	}
}
