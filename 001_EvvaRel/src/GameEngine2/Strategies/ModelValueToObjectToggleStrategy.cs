using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace GameEngine2.Strategies
{
	/// <summary>
	/// Shows numbers stored in the model as two-digit counters made of pairs of digit objects.
	/// </summary>
	public class ModelValueToObjectToggleStrategy : AViewStrategy 
	{
		protected List<GameObject> 	gameObjects;
		protected string 			modelDataName;
		protected GameObject		extension;
		
		public ModelValueToObjectToggleStrategy () 
		{
		}//constructor
	
		


		public List<GameObject> GameObjects
		{
			set { gameObjects = value; } 
			get { return gameObjects; }
		}//public List<GameObject> gameObjects
		
		public string ModelDataName
		{
			set { modelDataName = value; }
			get { return modelDataName; }
		}//public string modelDataName
		
		public GameObject Extension
		{
			set { extension = value; }
			get { return extension; }
		}//public GameObject extension
		

		
		public IEnumerator Init () 
		{
			if ( GameObjects == null || GameObjects.Count == 0 ) {
				yield break;
			}//if ( gameObjects == null || gameObjects.Count == 0 )
            // The stored value is a space-separated list of numbers. Entry i drives the objects at
            // 2i and 2i+1, so "5 12" sets pairs (0,1) and (2,3).
            string winVar = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<string>(ModelDataName, null );
			if ( winVar != null ) {
				List<string> retStr = winVar.Split( ' ' ).ToList();
				for ( int i = 0; i < retStr.Count; i++ ) {
					string[] digits = GetDigitsToString( retStr[i] );
					if ( digits != null ) {
						SetDigitsToGameObject ( i*2+2, digits );
					}//if ( digits != null )
				}//for ( int i = 0; i < retStr.Count; i++ )
			}//if ( winVar != null )	
			yield return null;
		}//public IEnumerator Init ()
		
		
		/// <summary>
		/// Returns {tens, ones} as child names. A one-digit number gives tens "x", so "7" gives
		/// {"x","7"}. An empty string gives null and the entry is skipped. Only the first two
		/// characters are used.
		/// </summary>
		protected string[] GetDigitsToString ( string number )
		{
			string[] retArr = null;
			if ( number.CompareTo ( "" ) != 0 ) {
				retArr = new string[2];
				retArr[0] = "x";
				retArr[1] = "0";
				if ( number.Length == 1 ) {
					retArr[1] = number;
					// Extension is on only for two-digit values. With several entries, the last
					// one processed decides its state.
					if ( Extension != null ) {
						Extension.SetActive( false );
					}//if ( Extension != null )
				} 
	            else {
					retArr[0] = number.ToCharArray()[0].ToString();
					retArr[1] = number.ToCharArray()[1].ToString();
					if ( Extension != null ) {
						Extension.SetActive( true );
					}//if ( Extension != null )
				}//if ( number.Length == 1 )
			}//if ( number.CompareTo ( "" ) != 0 )
			return retArr;
		}//protected string[] GetDigitsToString ( string number )
		
		
		/// <summary>
		/// index is 2 past the tens object, so both digit objects must exist at index-2 and
		/// index-1.
		/// </summary>
		protected void SetDigitsToGameObject( int index, string[] digits ) {
			GameObject digit10 = gameObjects[index - 2];
			GameObject digit01 = gameObjects[index - 1];

			// Exactly the child whose name matches the digit is shown. If no child matches, every
			// child is hidden.
			foreach ( Transform child in digit10.transform ) {
				if ( child.name.CompareTo( digits[0] ) == 0 ) {
					child.gameObject.SetActive( true );
				}//if name
				else {
					child.gameObject.SetActive( false );
				}//if name else
			}//foreach ( Transform child in digit10.transform ) {
			
			foreach ( Transform child in digit01.transform ) {
				if ( child.name.CompareTo( digits[1] ) == 0 ) {
					child.gameObject.SetActive( true );
				}//if name
				else {
					child.gameObject.SetActive( false );
				}//if name else
			}//foreach ( Transform child in digit01.transform ) {	
		}//protected void SetDigitsToGameObject( int index, string[] digits )
		
	}//public class ModelValueToObjectToggleStrategy : AViewStrategy 
}//namespace GameEngine2.Strategies
