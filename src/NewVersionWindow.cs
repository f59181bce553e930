/*
 * Small window whose close button closes it and whose ClickDownload opens a fixed download address
 * through Application.OpenURL.
 */
using UnityEngine;
using MiroRix.UI;
using UnityEngine.UI;

public class NewVersionWindow : DoomstarWindow
{
	public Button closeBtn;

	protected override void Enable()
	{
		base.Enable();

		closeBtn.onClick.AddListener(CloseSelf);
	}

	protected override void Disable()
	{
		base.Disable();

		closeBtn.onClick.RemoveListener(CloseSelf);
	}

	public void ClickDownload()
	{
		Application.OpenURL("https://downloads.example/doomstar");
	}

	public void ClickClose()
	{

	}
}
