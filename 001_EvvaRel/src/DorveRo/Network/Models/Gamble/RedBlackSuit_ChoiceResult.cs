/*
 * After Json deserialization, fills a red-black-suit gamble result by querying the first
 * RedBlackSuit node of the path-queryable model passed in the streaming context.
 */
using System.Linq;
using System.Runtime.Serialization;
using DorveRo.Network.Models.Games;

namespace DorveRo.Network.Models.Gamble
{
	public class RedBlackSuit_ChoiceResult
	{
		/// <summary>
		/// Gets a string representation of the card played that this Result response describes.
		/// </summary>
		public string Card
		{
			get;
			set;
		}
		
		public bool WagerWon
		{
			get;
			set;
		}
		
		public bool CanPlayAgain
		{
			get;
			set;
		}
		
		public long BaseWager
		{
			get;
			set;
		}
		
		[OnDeserialized]
		public void Deserialize(StreamingContext context)
		{
			var model = (IJsonPathQueryable)context.Context;
			var jsonPath = model.Query("$.RedBlackSuit[0]");
			
			// If the node is absent, all four properties keep their defaults.
			if(jsonPath != null) 
			{
				Card = jsonPath.Query<string>("$.Card");
				var onWin = jsonPath.Query<bool[]>("$.OnWinHaveOptionToSpinAgain");
				// WagerWon is true whenever the array has any element, whatever its values, while
				// CanPlayAgain needs a true one. For example, [false] gives a win with no replay,
				// and an empty array gives neither.
				WagerWon = onWin.Any();
				CanPlayAgain = onWin.Any(x => x);
				BaseWager = jsonPath.Query<long>("$.BaseWager");
			}
		}
	}
}
