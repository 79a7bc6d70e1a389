/*
 * Typed read access to one game's definition values, held as a string-keyed dictionary of boxed
 * objects. Each getter passes its key constant to HelperGetValue and converts the result. Value
 * types are unboxed, references are converted with as, and vectors are built from a three-float
 * list. The dictionary is supplied by the constructor and only read here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JsonGameDefinition 
/////////////////////
{

	/// <summary>
	/// Keys are matched against the dictionary exactly, case and spelling included, so renaming a
	/// constant breaks lookup of existing data.
	/// </summary>
	protected const string KEY_REELS = "Reels";
	protected const string KEY_SYMBOL_HEIGHT = "Symbol Height";
	protected const string KEY_SYMBOL_WIDTH = "Symbol Width";
	protected const string KEY_REEL_X_OFFSET = "Reel X Offset";
	protected const string KEY_REEL_Y_OFFSET = "Reel Y Offset";
	protected const string KEY_REEL_SPACING = "Reel Spacing";
	protected const string KEY_NUM_VISIBLE_SYMBOLS = "Visible Symbols Per Reel";
	protected const string KEY_GAMEVIEW_X_OFFSET = "Gameview X Offset";
	protected const string KEY_SUBVIEW_HUD_ITEM_DELAY = "Subvew HUD Item Delay";
	protected const string KEY_MPF_SCALE_INTERAL = "MPF Scale Internal";
	protected const string KEY_PRIMARY_SYMBOLS = "Primary Symbols";
	protected const string KEY_FALLBACK_SYMBOLS = "Fallback Symbols";
	protected const string KEY_SPIN_BUTTON_HIDING = "Spin Button Hiding Vector";
	protected const string KEY_SPIN_BUTTON_VISIBLE = "Spin Button Visible Vector";
	protected const string KEY_START_SPIN_SOUND = "Start Spin Sound";
	protected const string KEY_INDEXED_SOUNDS = "Indexed Sounds";
	protected const string KEY_PICK_BONUS_SOUND = "Pick Bonus Sound";
	protected const string KEY_HI_LO_BONUS_SOUND = "HiLoBonus Sound";
	protected const string KEY_BONUS_SOUNDS = "Bonus Sounds";
	protected const string KEY_STOP_LOOPING_SOUND = "Stop Looping Sound";
	protected const string KEY_FREE_SPIN_INSTANT_SOUND = "Free Spin Instant Sound";
	protected const string KEY_FREE_SPIN_ACC_SOUND = "Free Spin Accumulated Sound";

	// Internal members
	protected string m_gameName;
	/// <summary>
	/// Holds the caller's dictionary itself rather than a copy, so changes the caller makes later
	/// are seen by the getters.
	/// </summary>
	protected Dictionary< string, System.Object > m_dictDefinitions;

	public JsonGameDefinition(string gameName, Dictionary< string, System.Object > dictDefinitions)
	/////////////////
	{
		m_gameName = gameName;
		m_dictDefinitions = dictDefinitions;
	}

	/// <summary>
	/// Leaves both fields null. HelperGetValue dereferences the dictionary, so any getter throws
	/// NullReferenceException unless a derived class assigns it first.
	/// </summary>
	public JsonGameDefinition()
	/////////////////////////
	{
	}

	/// <summary>
	/// Returns null for a missing key instead of throwing, leaving each getter to decide what
	/// absence means.
	/// </summary>
	protected System.Object HelperGetValue(string keyname)
	/////////////////////////////////////////////////
	{
		if(m_dictDefinitions.ContainsKey(keyname))
		{
			return m_dictDefinitions[keyname];
		}

		// Not found case
		return null;
	}

	public string GetName()
	/////////////////////
	{
		return m_gameName;
	}

	public string GetSubViewName()
	/////////////////////
	{
		// Returns the game name unchanged, the same as GetName.
		return m_gameName;
	}

	public int GetNumberReels()
	///////////////////////
	{
		// Unboxing requires the stored object to be exactly an int. A missing key gives null and
		// throws NullReferenceException, and a boxed long or double throws InvalidCastException.
		return (int)(HelperGetValue(KEY_REELS));
	}

	public float GetSymbolHeight()
	//////////////////////////
	{
		// Same unboxing rule as GetNumberReels, but the stored value must be a boxed float. A
		// double such as 1.5 produced by a parser fails the cast.
		return (float)HelperGetValue(KEY_SYMBOL_HEIGHT);
	}

	public float GetSymbolWidth()
	/////////////////////////
	{
		return (float)HelperGetValue(KEY_SYMBOL_WIDTH);
	}

	public float GetReelXOffset()
	/////////////////////////
	{
		return (float)HelperGetValue(KEY_REEL_X_OFFSET);
	}

	public float GetReelYOffset()
	/////////////////////////
	{
		return (float)HelperGetValue(KEY_REEL_Y_OFFSET);
	}

	public float GetReelSpacing()
	/////////////////////////
	{
		return (float)HelperGetValue(KEY_REEL_SPACING);
	}

	public int GetNumberVisibleSymbolsPerReel()
	///////////////////////////////////////
	{
		return (int)HelperGetValue(KEY_NUM_VISIBLE_SYMBOLS);
	}

	public float GetGameViewXOffset()
	//////////////////////////////
	{
		return (float)HelperGetValue(KEY_GAMEVIEW_X_OFFSET);
	}

	public float GetSubviewHudItemDelay()
	//////////////////////////////////
	{
		return (float)HelperGetValue(KEY_SUBVIEW_HUD_ITEM_DELAY);
	}

	public float GetMPFScaleInternal()
	//////////////////////////////
	{
		return (float)HelperGetValue(KEY_MPF_SCALE_INTERAL);
	}

	public List<String> GetPrimarySymbols()
	////////////////////////////////////
	{
		// Yields null both when the key is absent and when the stored object is not a
		// List<string>, so callers must check for null.
		return HelperGetValue(KEY_PRIMARY_SYMBOLS) as List<string>;
	}

	public List<String> GetFallbackSymbols()
	////////////////////////////////////
	{
		return HelperGetValue(KEY_FALLBACK_SYMBOLS) as List<string>;
	}

	public Vector3 GetSpinButtonHidingVector()
	//////////////////////////////////////
	{
		// A missing key, or any object other than a List<float>, gives a zero vector. A list with
		// fewer than three elements throws ArgumentOutOfRangeException, and extra elements are
		// ignored: for example, [0, -2.5, 0, 9] becomes (0, -2.5, 0).
		List<float> outFloats = HelperGetValue(KEY_SPIN_BUTTON_HIDING) as List<float>;
		if(outFloats != null)
		{
			return new Vector3(outFloats[0], outFloats[1], outFloats[2]);
		}
		else
		{
			return new Vector3(0f, 0f, 0f);
		}
	}

	public Vector3 GetSpinButtonVisibleVector()
	//////////////////////////////////////
	{
		List<float> outFloats = HelperGetValue(KEY_SPIN_BUTTON_VISIBLE) as List<float>;
		if(outFloats != null)
		{
			return new Vector3(outFloats[0], outFloats[1], outFloats[2]);
		}
		else
		{
			return new Vector3(0f, 0f, 0f);
		}
	}

	public string GetStartSpinSound()
	//////////////////////////////
	{
		// Like the other sound getters, returns null when the key is missing or the value is not a
		// string.
		return HelperGetValue(KEY_START_SPIN_SOUND) as string;
	}

	public List<string> GetIndexedSounds()
	//////////////////////////////////
	{
		return HelperGetValue(KEY_INDEXED_SOUNDS) as List<string>;
	}

	public string GetPickBonusSound()
	///////////////////////////
	{
		return HelperGetValue(KEY_PICK_BONUS_SOUND) as string;
	}

	public string GetHiLoBonusSound()
	//////////////////////////////
	{
		return HelperGetValue(KEY_HI_LO_BONUS_SOUND) as string;
	}

	public List<string> GetBonusSounds()
	////////////////////////////////
	{
		return HelperGetValue(KEY_BONUS_SOUNDS) as List<string>;
	}

	public string GetStopLoopingSound()
	/////////////////////////////
	{
		return HelperGetValue(KEY_STOP_LOOPING_SOUND) as string;
	}

	public string GetFreeSpinInstantSound()
	////////////////////////////////////
	{
		return HelperGetValue(KEY_FREE_SPIN_INSTANT_SOUND) as string;
	}

	public string GetFreeSpinAccumulatedSound()
	///////////////////////////////////////
	{
		return HelperGetValue(KEY_FREE_SPIN_ACC_SOUND) as string;
	}
}
