using UnityEngine;
using System.Collections.Generic; //Defines List
using System; //Defines Convert


/// <summary>
/// Quest dialog config for repeatable symbol quests; stage sounds and effects are filled in by name
/// matching from loaded assets.
/// </summary>
[System.Serializable]
public class RepeatableSymbolQuestUIConfig : QuestUIConfig
{
	public DefaultText SubHeaderText; //Text displayed just under the main text on the dialog
	public OptionalText PlayAgainTextTop;	//Text displayed above the progress bar on the Complete state of the dialog
	public OptionalText PlayAgainTextBottom; //Text displayed below the progress bar on the Complete state of the dialog

	public ColorlessSprite ProgressDialogBackgroundImage; //The REW frame background image
	public ColorlessSprite ViewingAreaBackgroundImage; //The REW rewards area background image
	public ColorlessSprite MilestoneSymbol; //The REW symbol for a milestone appearing in the viewing area.
	public ColorlessSprite RewardShroud; //The REW shroud that appears to indicate you have received the reward.
	
	//Effect Data
	public CompUIEffectData BurstEffect; //Effect played when on complete
	
	//MysteryBox Array used to hold mystery boxes we create to fill the criteria of a Quest
	public MysteryBoxStagesConfig[] MysteryBoxStages; //Array of Mystery box for each box we need in a quest

	public RepeatableSymbolRewardSymbolConfig[] Rewards; //The list of rewards that will appear in the viewing area during reward cycling.
	
	public RepeatableSymbolQuestUIConfig()
	{
	}
	
	/// <summary>
	/// Copies every field from the given config. config.Rewards must be non-null, and
	/// MysteryBoxStages is copied only when it is non-null.
	/// </summary>
	public void Init(RepeatableSymbolQuestUIConfig config)
	{
		SubHeaderText = new DefaultText(config.SubHeaderText);
		
		PlayAgainTextTop = new OptionalText(config.PlayAgainTextTop);
		
		PlayAgainTextBottom = new OptionalText(config.PlayAgainTextBottom);
		
		ProgressDialogBackgroundImage = new ColorlessSprite(config.ProgressDialogBackgroundImage);
		ViewingAreaBackgroundImage = new ColorlessSprite(config.ViewingAreaBackgroundImage);
		MilestoneSymbol = new ColorlessSprite(config.MilestoneSymbol);
		RewardShroud = new ColorlessSprite(config.RewardShroud);
		
		BurstEffect = new CompUIEffectData(config.BurstEffect);
		
	//MysteryBox Stage Array Overall Copy
		
		if(config.MysteryBoxStages != null)
		{
			MysteryBoxStages = new MysteryBoxStagesConfig[config.MysteryBoxStages.Length];

	//MysteryBox Stages Array Loop
		
			for (int i = 0; i < config.MysteryBoxStages.Length; i++)
			{
				MysteryBoxStages[i] = new MysteryBoxStagesConfig(config.MysteryBoxStages[i]);
			}
		}
		
		// Each reward is deep-copied through its copy constructor.
		Rewards = new RepeatableSymbolRewardSymbolConfig[config.Rewards.Length];
		for(int i = 0; i < config.Rewards.Length; i++)
		{
			Rewards[i] = new RepeatableSymbolRewardSymbolConfig(config.Rewards[i]);
		}
		
		QuestTitle = config.QuestTitle;
		// The accumulator config is rebuilt rather than shared with the source.
		AccumulatorConfig = new QuestAccumulatorConfig(config.AccumulatorConfig);
	}

	//Used to find our child Objects
	public Transform findObjectOrSelf(Transform root, string obj)
	{
		if (root.name.Contains(obj))
		{
			return root;
		}
		
		for (int i = 0; i < root.childCount; i++)
		{
			Transform t = findObjectOrSelf(root.GetChild(i), obj);
			if (t != null)
			{
				return t;
			}
		}
		return null;
	}


	// If we don't have multiple stage eggs then just make so we do: with no stages configured,
	// four empty stages are created so the sounds and effects have slots to fill.
	private void EnsureMysteryBoxStages()
	{
		if (MysteryBoxStages.Length == 0)
		{
			MysteryBoxStages = new MysteryBoxStagesConfig[4];
			for(int i = 0; i < (MysteryBoxStages.Length); i++)
			{
				MysteryBoxStages[i] = new MysteryBoxStagesConfig();
			}
		}
	}

	//Used to set our sounds
	public bool setSounds (List<AudioClip> sounds)
	{

		foreach (AudioClip ac in sounds)
		{
			if (ac != null)
			{
				if (ac.name.Contains("eggcrack"))
				{
					// With no stages configured, four empty stages are created so the crack sound
					// has slots to fill.
					EnsureMysteryBoxStages();
					// The crack sound goes to every stage except the last; the last stage gets its
					// transition sound from the explosion clip below.
					for (int i = 0; i < MysteryBoxStages.Length - 1; i++)
					{
						if (MysteryBoxStages[i].TransitionEffect.effectSound == null)
						{
							MysteryBoxStages[i].TransitionEffect.effectSound = ac;
						}
					}
				}
				else if (ac.name.Contains("Eggsplosion"))
				{
					//Explosion for a box with multiple stages
					EnsureMysteryBoxStages();
					if (MysteryBoxStages[MysteryBoxStages.Length-1].TransitionEffect.effectSound == null)
					{
						MysteryBoxStages[MysteryBoxStages.Length-1].TransitionEffect.effectSound = ac;
					}
				}
				else if (ac.name.Contains("Dragonburst"))
				{
					//Explosion for a box with multiple stages
					if (BurstEffect.effectSound == null)
					{
						BurstEffect.effectSound = ac;
					}
				}
			}
		}
		return true;
	}



//Used to set our effects
	public bool setEffects (List<GameObject> effects)
	{
	
	foreach (GameObject go in effects) //loop through all of our game objects
		{
		if (go != null) //if the game object isnt null
			{

			if (go.name.Contains("EggBurst"))//if our game object has the name EggBurst we need to do some crazy formatting to get its egg number
				{
				//Silly formatting
				int eggNum = Convert.ToInt32(go.name.Substring(go.name.IndexOf("0")+1))-1; //Find the array index we need to put our game object into by taking the prefab name a subbing off Idle so we can convert it to an int
					
					EnsureMysteryBoxStages();

					// Out-of-range numbers are ignored. A zero wait time falls back to 1.5
					// seconds.
					if (eggNum < MysteryBoxStages.Length && MysteryBoxStages[eggNum].TransitionEffect.effectRoot.Gameobject == null)
					{
						MysteryBoxStages[eggNum].TransitionEffect.effectRoot.Gameobject = go; //Set the root GO to the gameobject
						if (MysteryBoxStages[eggNum].TransitionEffect.waitTime == 0.0f)
						{
							MysteryBoxStages[eggNum].TransitionEffect.waitTime = 1.5f;
						}
					}
				}
				// This is a plain if, not an else-if, so one name can match both the burst and the
				// idle branch.
				if (go.name.Contains("EggIdle")) //Additional egg check for Idle version, rather than the burst one
				{
				//Silly formatting
				int eggNum = Convert.ToInt32(go.name.Substring(go.name.IndexOf("0")+1)); //Find the array index we need to put our game object into by taking the prefab name a subbing off Idle so we can convert it to an int

				
					EnsureMysteryBoxStages();


					if (eggNum < MysteryBoxStages.Length && MysteryBoxStages[eggNum].IdleEffect.effectRoot.Gameobject == null) //If we found our item in the array and its not null then go into our idle egg data
					{
						MysteryBoxStages[eggNum].IdleEffect.effectRoot.Gameobject = go; //Set our idle go
					}
				}

				else if (go.name.Contains("CreatureBurst")) //Burst thats at the end
				{
				//Additional burst effect
					if (BurstEffect.effectRoot.Gameobject == null)
					{
						BurstEffect.effectRoot.Gameobject = go;
						if (BurstEffect.waitTime == 0.0f)
						{
							BurstEffect.waitTime = 1.0f;
						}
					}
				
					// With four or more stages, the creature burst also serves as the last stage's
					// transition, with a default wait of 2 seconds.
					if (MysteryBoxStages.Length >= 4 && MysteryBoxStages[MysteryBoxStages.Length - 1].TransitionEffect.effectRoot.Gameobject == null ) 
					{
						MysteryBoxStages[MysteryBoxStages.Length - 1].TransitionEffect.effectRoot.Gameobject = go;
						if (MysteryBoxStages[MysteryBoxStages.Length - 1].TransitionEffect.waitTime == 0.0f)
						{
							MysteryBoxStages[MysteryBoxStages.Length - 1].TransitionEffect.waitTime = 2.0f;
						}
					}
				
				
				}
			
		
				else if (go.name.Contains("eggcrack"))
				{
					System.Diagnostics.Trace.TraceInformation("eggcrack");
				}
			}
		}
	return true;
}
}
