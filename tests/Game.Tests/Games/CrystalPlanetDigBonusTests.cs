using System.Linq;
using EvvaRel.Games.CrystalPlanet;
using UnityEngine;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// CrystalPlanet's dig bonus: a wall tile shows one wall shape for the sides its wall neighbours are on.
	/// </summary>
	[Collection("EngineLoop")]
	public class CrystalPlanetDigBonusTests
	{
		static readonly string[] Shapes = { "Center", "TopRight", "TopLeft", "TopCenter", "CenterRight", "CenterLeft", "BottomRight", "BottomLeft", "BottomCenter", "LeftRight", "Left", "Right" };

		[Fact]
		public void A_wall_tile_with_walls_above_and_below_shows_a_wall_shape()
		{
			// The scene's cameras, which the buttons' managers take as they are made.
			Views.DialogManagerTests.MakeViewport();
			var tile = new GameObject("2");
			try
			{
				tile.AddComponent<BoxCollider>();
				foreach (string part in Shapes.Concat(new[] { "tmp", "Pickable" }))
				{
					var child = new GameObject(part);
					child.transform.parent = tile.transform;
					child.AddComponent<tk2dSprite>();
				}
				new GameObject("1").transform.parent = tile.transform.Find("tmp");
				var square = tile.AddComponent<DirtSquare>();
				square.Initialize(s => { }, Color.red, 1);

				square.North = square.South = true;
				square.SetWallSprite();

				Assert.Single(Shapes, shape => tile.transform.Find(shape).gameObject.activeSelf);
			}
			finally
			{
				Object.DestroyImmediate(tile);
			}
		}
	}
}
