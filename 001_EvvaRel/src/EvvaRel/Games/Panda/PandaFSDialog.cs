/*
 * Supplies the Panda game's bundle, pick sound and prompt text to the free-spin choice dialog.
 * Every pick plays the same sound, whatever its index.
 */
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Panda
{
	public class PandaFSDialog : FSChoiceDialog
	{
		public override string GameBundle
		{
			get{return ConfigManager.Config.GetBundleForGame("Panda");}
		}
		
		public override SoundList PickSound(int pick)
		{
			return SoundList.pandarama_panda_picker_pick;
		}
		
		public override string GameMessage
		{
			get
			{
				return "PICK YOUR FREE SPIN PANDA";
			}
		}
	}
}
