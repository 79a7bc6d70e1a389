/*
 * Builds and manages one row of six dirt squares. Initialize attaches a DirtSquare to each child
 * named 0 to 5 and starts them all with colliders off. FirstLayerSetup or NewRandomizedLayer then
 * repaints the row and calls Randomize, which picks a contiguous run among squares 1 to 4 to make
 * clickable. The row's System.Random is stored once and shared by both setup paths, so the layouts
 * drawn depend on how many calls draw from it and in what order. NewRandomizedLayer reads which
 * squares of a previous layer still have enabled colliders to bound where the new run may start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvvaRel.Games.CrystalPlanet
{
	public class DirtLayer : MonoBehaviour
	{
		/// <summary>
		/// Filled by Initialize in child-name order, so list index i is the child named i; the
		/// painting and Randomize code index it directly from 0 to 5.
		/// </summary>
		public List<DirtSquare> Squares; // References to dirt components

		/// <summary>
		/// Generator supplied once by Initialize; each Randomize call made by the setup methods
		/// advances it.
		/// </summary>
		private System.Random Seed;
		private Color PlanetInnerColor;
		private Color PlanetOuterColor;

		/// <summary>
		/// Must run before any other method, since Squares is only created here; a child named 0 to
		/// 5 that is missing makes Find return null and the call throws. Each square gets the click
		/// callback, the outer color and planet ID, and then every collider is switched off.
		/// </summary>
		public void Initialize( Action<DirtSquare> dirtSquareClicked, System.Random seed, Color planetInnerColor, Color planetOuterColor, int planetID )
		{
			Seed = seed;
			PlanetInnerColor = planetInnerColor;
			PlanetOuterColor = planetOuterColor;

			Squares = new List<DirtSquare>();

			//Grab references
			Squares.Add( transform.Find( "0" ).gameObject.AddComponent<DirtSquare>() );
			Squares.Add( transform.Find( "1" ).gameObject.AddComponent<DirtSquare>() );
			Squares.Add( transform.Find( "2" ).gameObject.AddComponent<DirtSquare>() );
			Squares.Add( transform.Find( "3" ).gameObject.AddComponent<DirtSquare>() );
			Squares.Add( transform.Find( "4" ).gameObject.AddComponent<DirtSquare>() );
			Squares.Add( transform.Find( "5" ).gameObject.AddComponent<DirtSquare>() );

			foreach (DirtSquare Square in Squares)
			{
				Square.Initialize( dirtSquareClicked, planetOuterColor, planetID );
			}

			// By default turn off all buttons on this layer until they are able to check
			DisableButtons();
		}

		/// <summary>
		/// Switches off only each square's BoxCollider; the setup methods later treat an enabled
		/// collider as the sign that a square is part of the active run.
		/// </summary>
		public void DisableButtons()
		{
			foreach (DirtSquare Square in Squares)
			{
				Square.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
		}

		/// <summary>
		/// Sets Active on every square, whatever its collider state.
		/// </summary>
		public void MakeButtonsActive()
		{
			foreach (DirtSquare Square in Squares)
			{
				Square.Active = true;
			}
		}

		/// <summary>
		/// Clears all colliders, then draws a start index and a run length and activates a
		/// contiguous stretch of squares around the start.
		/// </summary>
		public void Randomize( int minValue, int maxValue, System.Random seed )
		{
			DisableButtons();

			// Random.Next excludes maxValue, so the bounds (1, 5) give a start from 1 to 4.
			int beginning = seed.Next( minValue, maxValue ); //Get a beginning value
			// Gives 1 to 3 steps; each of the two passes below gets its own copy of this budget
			// because the int is passed by value.
			int numSquares = seed.Next( 1, 4 ); //Number of squares after the beginning that will randomize from it

			LinkedList<int> squaresToActivate = new LinkedList<int>();
			squaresToActivate.AddLast( beginning );
			int direction = seed.Next( 0, 2 );

			// The first pass goes in the drawn direction and the second goes the other way,
			// starting from wherever the first ended rather than from beginning. Example:
			// beginning 2, numSquares 3, direction 1: forward adds 3 and 4 and stops at the
			// boundary, giving 2,3,4; backward from 4 then adds 3,2,1, so squares 1 to 4 all
			// activate and some indices appear twice.
			RandomizationBranchOut( numSquares, squaresToActivate, direction );
			RandomizationBranchOut( numSquares, squaresToActivate, (direction + 1) % 2 ); //Branch out 2 ways

			// Because the list can hold the same index twice, ActivateButton may be called more
			// than once on a square.
			foreach (int item in squaresToActivate)
			{
				Squares[item].ActivateButton();
			}

			// Only indices 1 to 4 are checked, matching the limits in RandomizationBranchOut; with
			// the bounds the setup methods pass, squares 0 and 5 never enter the list and keep the
			// collider turned off above.
			for (int i = 1; i < 5; i++) //Disable all the buttons in the layer that don't need to be active
			{
				if (!squaresToActivate.Contains( i ))
				{
					Squares[i].DisableButton();
				}
			}
		}

		/// <summary>
		/// Appends up to seedExtend indices, each one step from the list's current last entry, and
		/// stops early on reaching 1 going backward or 4 going forward; direction 0 means backward
		/// and any other value forward.
		/// </summary>
		private void RandomizationBranchOut( int seedExtend, LinkedList<int> squaresToActivate, int direction )
		{
			//Decide how many spaces we can jump and if we can jump it
			if (direction == 0) //Jumping backwards
			{
				while (seedExtend > 0 && squaresToActivate.Last.Value != 1) //We can keep jumping back if we haven't reached the boundary & we didn't get the desired testExtend value
				{
					squaresToActivate.AddLast( squaresToActivate.Last.Value - 1 ); // Go back one square in the layer
					seedExtend--; //Decrease the desired testExtend value
				}
			}
			else //Jumping forwards
			{
				while (seedExtend > 0 && squaresToActivate.Last.Value != 4) //We can keep jumping forward if we haven't reached the boundary & we didn't get the desired jumpUp value
				{
					squaresToActivate.AddLast( squaresToActivate.Last.Value + 1 ); // Go foward one square in the layer
					seedExtend--; // Decrease the desired testExtend value
				}
			}
		}

		/// <summary>
		/// Lays out the first layer over the full range 1 to 4, paints it, and returns the squares
		/// that Randomize left with enabled colliders after marking each of them active.
		/// </summary>
		public List<DirtSquare> FirstLayerSetup( bool CheckerBoard )
		{
			//Take in seed and randomize squares
			Randomize( 1, 5, Seed );

			List<DirtSquare> activeDirt = new List<DirtSquare>();

			tk2dSprite[] children = gameObject.GetComponentsInChildren<tk2dSprite>(); //Grab all child sprites
			foreach (tk2dSprite child in children)
			{
				// Runs before the Pickable painting below, so the inner shades set next win over
				// this outer color.
				child.color = PlanetOuterColor; //paint outer color
			}

			// Pickable sprites alternate between the inner color and the inner color darkened by
			// 0.27 per channel; true darkens the even indices and false the odd ones. The
			// three-argument Color sets alpha to 1.
			if (CheckerBoard)
			{
				//Paint the crystal layer each square a different color
				Squares[0].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[1].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[2].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[3].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[4].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[5].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
			}
			else
			{
				//Paint the crystal layer each square a different color
				Squares[0].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[1].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[2].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[3].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[4].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[5].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
			}



			// The returned list holds exactly the squares that still have an enabled collider
			// after Randomize, in index order.
			foreach (DirtSquare Square in Squares)
			{
				//if the box collider is enabled, make it active and add it to the list
				if (Square.gameObject.GetComponent<BoxCollider>().enabled)
				{
					Square.MakeButtonActive();
					activeDirt.Add( Square );
				}
			}


			// Return list of active crystalsz for the first layer
			return activeDirt;
		}

		/// <summary>
		/// Repaints this row and picks its run; when a previous layer is given, its crystals are
		/// turned off and its remaining enabled colliders limit where the new run may start.
		/// </summary>
		public void NewRandomizedLayer( DirtLayer targetSeedLayer, bool CheckerBoard )
		{
			if (targetSeedLayer != null)
			{
				// This happens before those colliders are read further down.
				foreach (DirtSquare Square in targetSeedLayer.Squares)
				{
					Square.TurnOffCrystals();
				}
			}

			tk2dSprite[] children = gameObject.GetComponentsInChildren<tk2dSprite>(); //Grab all child sprites
			foreach (tk2dSprite child in children)
			{
				child.color = PlanetOuterColor; //paint outer color
			}

			// If this is a new layer, the checkerboard has to change

			if (CheckerBoard)
			{
				// Unlike the first layer, squares 1 to 4 also get their Blasted and DugInto light
				// colors matched to their Pickable shade. Pickable sprites 1 to 5 are rebuilt with
				// ForceBuild after the colors are set.
				Squares[0].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[1].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[1].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[1].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[2].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[2].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[2].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[3].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[3].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[3].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[4].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[4].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[4].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[5].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[0].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f ); ;

				Squares[1].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[2].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[3].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[4].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[5].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
			}
			else
			{

				Squares[0].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[1].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[1].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[1].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[2].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[2].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[2].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[3].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[3].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );
				Squares[3].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[4].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[4].transform.Find( "DirtTileBlasted/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );
				Squares[4].transform.Find( "DirtTileDugInto/Color" ).GetComponent<Light>().color = new Color( PlanetInnerColor.r, PlanetInnerColor.g, PlanetInnerColor.b );

				Squares[5].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().color = new Color( PlanetInnerColor.r - 0.27f, PlanetInnerColor.g - 0.27f, PlanetInnerColor.b - 0.27f );

				Squares[1].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[2].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[3].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[4].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
				Squares[5].transform.Find( "Pickable" ).GetComponent<tk2dSprite>().ForceBuild();
			}


			//Take in seed and randomize squares
			if (targetSeedLayer == null)
			{
				Randomize( 1, 5, Seed );
			}
			else //If user broke out somewhere in this level
			{
				//Figure out bounds of this level
				int leftOrder = 1;
				// leftOrder ends at the index of the first enabled collider, counting from 1
				// upward.
				for (int i = 1; i < targetSeedLayer.Squares.Count; i++)
				{
					if (targetSeedLayer.Squares[i].gameObject.GetComponent<BoxCollider>().enabled)
					{
						break;
					}
					leftOrder++;
				}

				// rightOrder ends at the index of the last enabled collider, counting from 4
				// downward.
				int rightOrder = 4;
				for (int i = 4; i > 0; i--)
				{
					if (targetSeedLayer.Squares[i].gameObject.GetComponent<BoxCollider>().enabled)
					{
						break;
					}
					rightOrder--;
				}

				// Example: previous layer active at 2 and 3 gives leftOrder 2 and rightOrder 3;
				// Next(2, 3) always returns 2, so the new run starts under the previous run's
				// leftmost square.
				Randomize( leftOrder, rightOrder, Seed );
			}
		}

		/// <summary>
		/// Reveals only squares that are neither dug into nor walls; all others are left unchanged.
		/// </summary>
		public void GameOverEffects()
		{
			//Go through remaining squares and reveal them
			foreach (DirtSquare Square in Squares)
			{
				if (!Square.DugInto && !Square.IsWall)
				{
					Square.GameOverReveal();
				}
			}
		}
	}
}
