/*
 * Shows the password of a private game, passed in through PrivateGamePasswordWindowParams, and
 * lets the player copy it. ProcessOpen fills the label and hides the copied notice; DoCopy shows
 * the notice and copies param.password.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class PrivateGamePasswordWindowParams : WindowParams
{
	public string password = string.Empty;
}

public class PrivateGamePasswordWindow : DoomstarWindow
{
	public Button closeBtn;
	public Button copyToClipboardBtn;

	public TextMeshProUGUI copiedLbl;

	public TMP_Text passwordLbl;

	private PrivateGamePasswordWindowParams param;

	protected override void Enable()
	{
		base.Enable();
		closeBtn.onClick.AddListener(CloseSelf);

		copyToClipboardBtn.onClick.AddListener(DoCopy);
	}

	protected override void Disable()
	{
		base.Disable();
		closeBtn.onClick.RemoveListener(CloseSelf);

		copyToClipboardBtn.onClick.RemoveListener(DoCopy);
	}

	private void DoCopy()
	{
		copiedLbl.gameObject.SetActive(true);
		// TextEditor reaches the system clipboard: set the text, select all, then Copy. The copied
		// label stays visible until the next open hides it.
		TextEditor textEditor = new TextEditor();
		textEditor.text = param.password;
		textEditor.SelectAll();
		textEditor.Copy();
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		param = parameters as PrivateGamePasswordWindowParams;
		passwordLbl.text = param.password;
		copiedLbl.gameObject.SetActive(false);
		return base.ProcessOpen(parameters);
	}
}
