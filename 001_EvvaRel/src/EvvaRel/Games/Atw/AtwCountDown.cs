/*
 * Shows a number from 0 to 80 as two digit sprites on the child objects TensDigit and SingleDigit.
 * setTime splits the value into digits with ParseTimeInts, maps each digit to a named sprite, and
 * sets the two sprites. A one-digit value gets a leading zero, so 5 shows as 05.
 */
using System.Linq;
using UnityEngine;

namespace EvvaRel.Games.Atw
{
	public class AtwCountDown : MonoBehaviour
    {
        /// <summary>
        /// Sprite names for the digits zero through nine, looked up by name in each digit sprite's
        /// collection.
        /// </summary>
        private const string ZERO = "ATW_MPF_Accumulator_0text";
        private const string ONE = "ATW_MPF_Accumulator_1text";
        private const string TWO = "ATW_MPF_Accumulator_2text";
        private const string THREE = "ATW_MPF_Accumulator_3text";
        private const string FOUR = "ATW_MPF_Accumulator_4text";
        private const string FIVE = "ATW_MPF_Accumulator_5text";
        private const string SIX = "ATW_MPF_Accumulator_6text";
        private const string SEVEN = "ATW_MPF_Accumulator_7text";
        private const string EIGHT = "ATW_MPF_Accumulator_8text";
        private const string NINE = "ATW_MPF_Accumulator_9text";
        
        private tk2dSprite TensDigit;
        private tk2dSprite SingleDigit;
        
        private void Start()
        {
            TensDigit = transform.Find("TensDigit").GetComponent<tk2dSprite>();
            SingleDigit = transform.Find("SingleDigit").GetComponent<tk2dSprite>();
        }
        
        /// <summary>
        /// Turns the decimal text of the value into its digits, most significant first, so 47 gives
        /// [4, 7] and 80 gives [8, 0]; values outside 0 to 80 give null.
        /// </summary>
        public int[] ParseTimeInts(int data)
        {
            if (data <= 80 && data >= 0)
            {
                return data.ToString().ToCharArray().Select(x => (int)char.GetNumericValue(x)).ToArray();;
            }
            return null;
        }
        
        public void setTime(int time)
        {
            // Looked up again here so the sprites can be set even when this is called before Start
            // has run.
            TensDigit = transform.Find("TensDigit").GetComponent<tk2dSprite>();
            SingleDigit = transform.Find("SingleDigit").GetComponent<tk2dSprite>();

            int[] currentTime = ParseTimeInts(time);
            
            // In a two-digit array, index 1 holds the units digit; a one-digit array has only
            // index 0, so the loop starts there.
            int i = 1;
            if (currentTime.Length == 1)
                i--;
            for (; i >= 0; i--)
            {
                string numberToDisplay = "";
                switch (currentTime[i])
                {
                    case 0:
                        numberToDisplay = ZERO;
                        break;
                    case 1:
                        numberToDisplay = ONE;
                        break;
                    case 2:
                        numberToDisplay = TWO;
                        break;
                    case 3:
                        numberToDisplay = THREE;
                        break;
                    case 4:
                        numberToDisplay = FOUR;
                        break;
                    case 5:
                        numberToDisplay = FIVE;
                        break;
                    case 6:
                        numberToDisplay = SIX;
                        break;
                    case 7:
                        numberToDisplay = SEVEN;
                        break;
                    case 8:
                        numberToDisplay = EIGHT;
                        break;
                    case 9:
                        numberToDisplay = NINE;
                        break;
                    default:
                        numberToDisplay = ZERO;
                        break;
                }
                
                // With two digits, index 1 goes to the single sprite and index 0 to the tens
                // sprite, so 47 sets 7 and then 4.
                if(i == 1)
                    SingleDigit.SetSprite(SingleDigit.GetSpriteIdByName(numberToDisplay));
                else
                    TensDigit.SetSprite(TensDigit.GetSpriteIdByName(numberToDisplay));
                
                // For a one-digit value such as 5, the tens sprite is reset to zero and the single
                // sprite gets the digit, replacing the tens sprite that was just set.
                if (currentTime.Length == 1)
                {
                    TensDigit.SetSprite(TensDigit.GetSpriteIdByName(ZERO));
                    SingleDigit.SetSprite(SingleDigit.GetSpriteIdByName(numberToDisplay));
                    
                }
            }
            
        }
	}
}
