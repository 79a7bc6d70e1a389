/*
 * Draws a slot payline as a chain of line segments between adjacent reels. BuildPayLine records
 * the line id and visible row count and starts loading the segment prefab. Once the prefab loads,
 * each pair of neighbouring reels gets one segment whose sprite and effect depend on how many rows
 * the line moves, flipped for rising steps. ShowPayLine and HidePayLine toggle the segments, and
 * ClearPayLine destroys them together with this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.Common
{
	public class GarvetraPayLine : MonoBehaviour, IPayLine
	{
		public int payLineId { get; set; }

		public float symbolHeight { get; set; }

		public float symbolWidth { get; set; }

		public int totalVisibleSymbols { get; set; }

		public int[][] reelsBySymbolIndex { get; set; }

		/// <summary>
		/// Segment prefab, set by the asset load callback in CreatePaylines.
		/// </summary>
		private GameObject linePrefab;

		private List<GameObject> segments = new List<GameObject> ();

		public EvvaRel.Framework.SlotsSubView slotsSubView;

		/// <summary>
		/// Indexed by the absolute row step between neighbouring reels: 0 is flat, 1 is the short
		/// diagonal and 2 is the long diagonal. Steps above 2 have no entry.
		/// </summary>
		private string[] fxs = {"ShortFlatLineEffect", "ShortDiagonalLineEffect", "LongDiagonalLineEffect"};

		public virtual string paylinePrefabPath {
			get {
				return "Prefabs/Slots/MPF/PayLine";
			}
		}

		private void Awake ()
		{
			// The SlotsSubView must be on the same GameObject, because its middle-center anchor
			// parents every segment.
			slotsSubView = gameObject.GetComponent<EvvaRel.Framework.SlotsSubView>();
		}

		public IEnumerator Init ()
		{
			yield return null;
		}

		public void ShowPayLine ()
		{
			foreach (GameObject s in segments) {
				s.gameObject.SetActive (true);
			}
		}

		public void HidePayLine ()
		{
			foreach (GameObject s in segments) {
				s.gameObject.SetActive (false);
			}
		}

		public void ClearPayLine (bool clearAnimations = false)
		{
			// Stops a pending CreatePaylines, so no segments are added after clearing.
			StopAllCoroutines ();

			foreach (GameObject s in segments) {
				Destroy (s);
			}

			segments.Clear ();

			// Also removes this component, so the instance is not reused after clearing.
			Destroy (this);
		}

		public void BuildPayLine (float reelsCenterOffsetToScreenCenter, int lineId, int totalVisibleSymbols, float xOffset, Material mat = null, float xOverflow = 1000, float zPos = -30, bool animateSymbol = false)
		{
			payLineId = lineId;
			this.totalVisibleSymbols = totalVisibleSymbols;

			// Always build paylines whether or not we have a win...  Just one less step to do during the payline cycle
			StartCoroutine(CreatePaylines (reelsCenterOffsetToScreenCenter));
		}

		private IEnumerator CreatePaylines (float reelsOffset)
		{
			// Invert indexes
			List<int> paylineObj = GameManager.GetInstance ().GetMetaData ().GetSlotPaylines () [payLineId];
			// Rows are flipped so that payline row 0 gets the largest y. With 3 visible symbols,
			// rows 0, 1 and 2 become 2, 1 and 0.
			paylineObj = paylineObj.Select (x => this.totalVisibleSymbols - 1 - x).ToList ();

			yield return AssetBundleManager.GetAssetFromBundle<GameObject> (ConfigManager.Config.GetBundleForGame ("CommonGarvetra"), paylinePrefabPath, 
				delegate (GameObject prefab) {
					linePrefab = prefab;
				}, false, false, false, true);
	
      		//New PayLine Rendering Mechanism: Read number sequence from Payline and create connecting Line Segments.
			for (int i = 0; i < paylineObj.Count - 1; i++) {
				float y = paylineObj [i];
				float y2 = paylineObj [i + 1];

				// Row step to the next reel. For example, rows 2 then 0 give -2, which selects
				// sprite PayLine2 and the long diagonal effect.
				int dif = (int)(y2 - y);
				
				float heightOffset = 0.5f * dif;

				GameObject seg = Instantiate (linePrefab);
				seg.transform.parent = slotsSubView.viewAnchors.middleCenter.transform;
				segments.Add (seg);
				
				tk2dSprite lineSeg = seg.GetComponent<tk2dSprite>();
				lineSeg.SetSprite("PayLine" + Mathf.Abs(dif));
				
				GameObject fx = lineSeg.transform.Find(fxs[Mathf.Abs(dif)]).gameObject;
				fx.SetActive(true);
				
				// Segments start unflipped. A rising step mirrors the sprite and turns the effect
				// 180 degrees around y.
				if (dif > 0) {
					lineSeg.FlipX = true;
              		Vector3 rotation = fx.transform.rotation.eulerAngles;
	              	rotation.y = 180;
					fx.transform.rotation = Quaternion.Euler(rotation);
				}

				// x places the segment midway between reel i and reel i+1. With 5 reels of width
				// 100, the reel centres run from -200 to 200, and segment 0 sits at 100 - 250 =
				// -150. y starts from row y, shifts by half the step toward the next row, adds the
				// reel offset and is lowered by one symbol height.
				seg.transform.localPosition = new Vector3 ((i + 1) * symbolWidth - paylineObj.Count * symbolWidth / 2f, (y * symbolHeight) + reelsOffset - symbolHeight + (symbolHeight * heightOffset), -65f);
			}
		}

		public IEnumerator TracePayline(int paylineMask, Color color, bool showParticles = false, string gameName = "", Action<GameObject, bool, float, float> createBoxParticle = null, long paylineWin = 0, string suit = null)
		{
			yield return null;
		}
	}
}
