/*
 * Help slider dialog whose close only proceeds when forced or while GUI input is enabled. It then
 * stops the entry animation, fires any cancel callback and dismisses itself.
 */
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class StripHelpDialog : SliderDialog
{

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void OnClose(bool forceIfInputDisabled = false)
	{
		if (forceIfInputDisabled || GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			StopAnimateIn();
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic);
			if (cancelCallback != null)
			{
				cancelCallback(this);
			}
			DialogManager.GetInstance().DismissDialog();

			// The dialog is dismissed first; a stored restartDialog is then reactivated and shown
			// again.
			if (restartDialog != null)
			{
				DialogManager.GetInstance().ReActivateDialog(restartDialog);
				restartDialog.gameObject.SetActive(true);
			}
		}
	}
}
