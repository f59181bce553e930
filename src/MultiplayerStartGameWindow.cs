/*
 * Window that adds nothing to DoomstarWindow; its Enable only calls the base.
 */
using MiroRix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultiplayerStartGameWindow : DoomstarWindow
{

	protected override void Enable()
	{
		base.Enable();
	}
}
