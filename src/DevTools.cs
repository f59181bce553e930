/*
 * Global debug switches, read and set at runtime by DevPanel; all start off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevTools
{

    public const bool IS_DEBUG = false;

    public static bool isShowOppositionEntities = false;
    public static bool isUnlockScenarios = false;
    public static bool isAIPlayMoves = false;

}
