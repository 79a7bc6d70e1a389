/*
 * Holds one hard-coded table per game name and, when SetGame gets one of those names, copies that
 * table onto the JackpotEntries components. Each row's first string picks the sprite, and the
 * strings after it fill that entry's val text meshes in order. Row i of the table always feeds
 * JackpotEntries[i], so the row order must match the order in which the entries are assigned. Each
 * call rewrites every entry's sprite and values from scratch.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaytableJackpotCard : MonoBehaviour 
{
	/// <summary>
	/// Its Length, not the table's row count, decides how many rows SetGame reads, so each table
	/// needs at least this many rows.
	/// </summary>
	public PaytableJackpotEntry[] JackpotEntries;
	/// <summary>
	/// Each inner list is one row: index 0 is a sprite name passed to SetSprite, and indexes 1 to 4
	/// are copied into that row's entries, with string.Empty blanking the slot. Mirage and Frontier
	/// hold the same strings, but each field has its own lists, so editing one table leaves the
	/// others unchanged.
	/// </summary>
	public List<List<string>> Excalibur = new List<List<string>>
	{new List<string> {"Wild", "1000", "150","40", "2"}, 
	new List<string> {"Major1","500",  "100", "30", "2"},
	new List<string> {"Major2", "400", "75", "25", "2"},
	new List<string> {"Major3", "300", "60", "20", string.Empty},
	new List<string> {"Major4", "200", "50", "10", string.Empty},
	new List<string> {"Minor1", "50", "20", "2", string.Empty},
	new List<string> {"Minor2", "50", "20", "2", string.Empty},
	new List<string> {"Minor3", "50", "20", "2", string.Empty},
	new List<string> {"Minor4", "50", "20", "2", string.Empty}
	};

	public List<List<string>> Melribex = new List<List<string>>
	{new List<string> {"Wild", "2000", "200", "50", "2"}, 
	new List<string> {"Major1","500",  "75", "25", "2"},
	new List<string> {"Major2", "400", "60", "20", string.Empty},
	new List<string> {"Major3", "300", "50", "15", string.Empty},
	new List<string> {"Major4", "150", "30", "10", string.Empty},	
	new List<string> {"Minor1", "50", "20", "2", string.Empty},
	new List<string> {"Minor2", "50", "20", "2", string.Empty},
	new List<string> {"Minor3", "50", "20", "2", string.Empty},
	new List<string> {"Minor4", "50", "20", "2", string.Empty} 
	};

	public List<List<string>> Mirage = new List<List<string>>
	{new List<string> {"Wild", "1000", "150", "40", "2"}, 
	new List<string> {"Major1","500",  "100", "30", "2"},
	new List<string> {"Major2", "400", "75", "25", "2"},
	new List<string> {"Major3", "300", "60", "20", string.Empty},
	new List<string> {"Major4", "200", "50", "10", string.Empty},	
	new List<string> {"Minor1", "50", "20", "2", string.Empty},
	new List<string> {"Minor2", "50", "20", "2", string.Empty},
	new List<string> {"Minor3", "50", "20", "2", string.Empty},
	new List<string> {"Minor4", "50", "20", "2", string.Empty} 
	};

	/// <summary>
	/// The Wild row has only empty strings after its sprite name, so every slot of the first entry
	/// is blanked and only its sprite changes.
	/// </summary>
	public List<List<string>> Piratescove = new List<List<string>>
	{new List<string> {"Wild", string.Empty, string.Empty, string.Empty, string.Empty}, 
	new List<string> {"Major1","500",  "75", "25", string.Empty},
	new List<string> {"Major2", "400", "60", "20", string.Empty},
	new List<string> {"Major3", "300", "50", "15", string.Empty},
	new List<string> {"Major4", "200", "40", "10", string.Empty},	
	new List<string> {"Minor1", "50", "20", "2", string.Empty},
	new List<string> {"Minor2", "50", "20", "2", string.Empty},
	new List<string> {"Minor3", "50", "20", "2", string.Empty},
	new List<string> {"Minor4", "50", "20", "2", string.Empty} 
		};



	/// <summary>
	/// This table has ten rows because of the extra Major5 row. If JackpotEntries has only nine
	/// elements, the Minor4 row is never shown.
	/// </summary>
	public List<List<string>> Luxor = new List<List<string>>
		{new List<string> {"Wild","2000",  "200", "50", "2"},
		new List<string> {"Major1", "500", "75", "25", "2"},
		new List<string> {"Major2", "400", "60", "20", string.Empty},
		new List<string> {"Major3", "300", "50", "15", string.Empty},
		new List<string> {"Major4", "150", "30", "10", string.Empty},	
			new List<string> {"Major5", "150", "30", "10", string.Empty},	
			new List<string> {"Minor1","50",  "15", "2", string.Empty}, 
			new List<string> {"Minor2", "50", "15", "2", string.Empty},
			new List<string> {"Minor3", "50", "15", "2", string.Empty},
			new List<string> {"Minor4", "50", "15", "2", string.Empty} 
		};

	public List<List<string>> Frontier = new List<List<string>>
		{new List<string> {"Wild", "1000", "150", "40", "2"}, 
		new List<string> {"Major1","500",  "100", "30", "2"},
		new List<string> {"Major2", "400", "75", "25", "2"},
		new List<string> {"Major3", "300", "60", "20", string.Empty},
		new List<string> {"Major4", "200", "50", "10", string.Empty},	
		new List<string> {"Minor1", "50", "20", "2", string.Empty},
		new List<string> {"Minor2", "50", "20", "2", string.Empty},
		new List<string> {"Minor3", "50", "20", "2", string.Empty},
		new List<string> {"Minor4", "50", "20", "2", string.Empty} 
	};

	/// <summary>
	/// This table has eleven rows, so Minor5 and Minor6 appear only when JackpotEntries is long
	/// enough. Evmelor2 holds the same strings in separate lists.
	/// </summary>
	public List<List<string>> Evmelor = new List<List<string>>
	{new List<string> {"Wild", "500", "150", "40", string.Empty}, 
		new List<string> {"Major1","400",  "100", "25", string.Empty},
		new List<string> {"Major2", "400", "100", "25", string.Empty},
		new List<string> {"Major3", "250", "75", "20", string.Empty},
		new List<string> {"Major4", "250", "75", "20", string.Empty},	
			new List<string> {"Minor1","100",  "25", "5", string.Empty}, 
			new List<string> {"Minor2", "80", "20", "5", string.Empty},
			new List<string> {"Minor3", "80", "20", "5", string.Empty},
			new List<string> {"Minor4", "80", "20", "5", string.Empty},
			new List<string> {"Minor5", "80", "20", "5", string.Empty},
			new List<string> {"Minor6", "80", "20", "5", string.Empty}
	};

	public List<List<string>> Evmelor2 = new List<List<string>>
	{new List<string> {"Wild", "500", "150", "40", string.Empty}, 
		new List<string> {"Major1","400",  "100", "25", string.Empty},
		new List<string> {"Major2", "400", "100", "25", string.Empty},
		new List<string> {"Major3", "250", "75", "20", string.Empty},
		new List<string> {"Major4", "250", "75", "20", string.Empty},	
			new List<string> {"Minor1","100",  "25", "5", string.Empty}, 
			new List<string> {"Minor2", "80", "20", "5", string.Empty},
			new List<string> {"Minor3", "80", "20", "5", string.Empty},
			new List<string> {"Minor4", "80", "20", "5", string.Empty},
			new List<string> {"Minor5", "80", "20", "5", string.Empty},
			new List<string> {"Minor6", "80", "20", "5", string.Empty}
		};

	public List<List<string>> Reelchef = new List<List<string>>
	{new List<string> {"Wild", "2000", "250", "50", "5"}, 
		new List<string> {"Major1","1000",  "200", "40", "2"},
		new List<string> {"Major2", "400", "75", "25", string.Empty},
		new List<string> {"Major3", "400", "75", "25", string.Empty},
		new List<string> {"Med1", "200", "40", "10", string.Empty},	
		new List<string> {"Med2", "200", "40", "10", string.Empty},
		new List<string> {"Med3", "200", "40", "10", string.Empty},
		new List<string> {"Minor1", "60", "20", "5", string.Empty},
		new List<string> {"Minor2", "60", "20", "5", string.Empty},
		new List<string> {"Minor3", "60", "20", "5", string.Empty} 
	};

    /// <summary>
    /// Unknown names, including null, fall to the default case and return before any entry is
    /// touched.
    /// </summary>
    public void SetGame(string gameName)
	{
		List<List<string>> rows = null;
		switch(gameName)
		{
		case "Melribex":
			rows = Melribex;
			break;
		case "Excalibur":
			rows = Excalibur;
			break;
		case "Mirage":
			rows = Mirage;
			break;
		case "Frontier":
			rows = Frontier;
			break;
		case "Piratescove":
			rows = Piratescove;
				break;
		case "Luxor":
			rows = Luxor;
				break;
			case "Evmelor":
				rows = Evmelor;
				break;
			case "Evmelor2":
				rows= Evmelor2;
				break;
			case "Reelchef":
				rows = Reelchef;
				break;
		default:
			return;
		}
		
		// Indexing rows[i][j+1] requires at least JackpotEntries.Length rows, each with at least
		// entries.Length + 1 strings. Otherwise the list indexer throws part-way through, and
		// earlier entries are left already updated.
		for(int i = 0; i < JackpotEntries.Length; i++)
		{
			JackpotEntries[i].sprite.SetSprite(rows[i][0]);
			for(int j = 0; j < JackpotEntries[i].entries.Length; j++)
			{
				// Example with Excalibur and four slots per entry: the Major3 row sets the first
				// three val texts to "300", "60" and "20". Its fourth cell is empty, so that
				// slot's val and multiplier are both cleared. A non-empty cell sets only val and
				// leaves the multiplier text as it was.
				if(rows[i][j+1] == string.Empty)
				{
					tk2dTextMeshUtils.SetText(JackpotEntries[i].entries[j].val, string.Empty);
					tk2dTextMeshUtils.SetText(JackpotEntries[i].entries[j].multiplier, string.Empty);
				}
				else
				{
					tk2dTextMeshUtils.SetText(JackpotEntries[i].entries[j].val, rows[i][j+1]);
				}
			}
		}
	}
}
