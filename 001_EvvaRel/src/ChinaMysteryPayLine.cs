/*
 * Draws a pay line as one line sprite between each pair of adjacent reels. BuildPayLine stores the
 * line id and row count, then starts CreatePaylines. That coroutine loads the prefab from an asset
 * bundle and places the segments from the metadata rows, so until it finishes ShowPayLine and
 * HidePayLine have nothing to toggle. ClearPayLine destroys the segments and this component.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using EvvaRel.Framework;

public class ChinaMysteryPayLine : MonoBehaviour, EvvaRel.Framework.IPayLine
{
	private GameObject linePrefab;
	private List<GameObject> segments=new List<GameObject>();
	public int payLineId {get;set;}
	public float symbolHeight {get;set;}
	public float symbolWidth {get;set;}
	public int totalVisibleSymbols {get;set;}
	public int[][] reelsBySymbolIndex {get;set;}
	public SlotsSubView slotsSubView;
	private string[] fxs={"ShortFlatLineEffect","ShortDiagonalLineEffect","LongDiagonalLineEffect"};

	void Awake()
	{
		// CreatePaylines parents every segment under this view's middle-centre anchor, so this
		// component must share its GameObject with a SlotsSubView.
		slotsSubView=gameObject.GetComponent<SlotsSubView>();
	}

	public IEnumerator Init()
	{
		yield return null;
	}

	public void ShowPayLine()
	{
		foreach(GameObject segment in segments)
		{
			segment.gameObject.SetActive(true);
		}
	}

	public void HidePayLine()
	{
		foreach(GameObject segment in segments)
		{
			segment.gameObject.SetActive(false);
		}
	}

	public void ClearPayLine(bool clearAnimations = false)
	{
		this.StopAllCoroutines();
		foreach(GameObject segment in segments)
		{
			GameObject.Destroy(segment);
		}
		segments.Clear();
		// Destroys only this component, not its GameObject; the segments were destroyed first so
		// none outlive it.
		GameObject.Destroy(this);
	}

	public void BuildPayLine(float reelsCenterOffsetToScreenCenter,int lineId, int totalVisibleSymbols,float xOffset, Material mat = null, float xOverflow = 1000.0f,float zPos=-30.0f, bool animateSymbol = false)
	{
		payLineId=lineId;
		this.totalVisibleSymbols=totalVisibleSymbols;
		StartCoroutine(CreatePaylines(reelsCenterOffsetToScreenCenter));
	}

	private IEnumerator CreatePaylines(float reelsCenterOffsetToScreenCenter)
	{
		List<int> payLineSymbolIndicies = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineId];

		// Flips each row so row 0 becomes the highest value: with 3 visible symbols, rows [0,1,2]
		// become [2,1,0].
		payLineSymbolIndicies=payLineSymbolIndicies.Select(x=>totalVisibleSymbols-1-x).ToList();


		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/slots/mpf/CM_Line", (prefab) => linePrefab = prefab,false);
		for(int i=0;i<payLineSymbolIndicies.Count-1;i++)
		{
			float y1 = payLineSymbolIndicies[i];
			float y2 = payLineSymbolIndicies[i+1];
			// dif must lie in -2..2, because its absolute value indexes the three entries of fxs
			// and picks sprite CM_Line00 to CM_Line02; a positive dif mirrors the sprite and its
			// effect.
			int dif = (int)y2-(int)y1;
			float heightOffset = 0.5f*dif;
			GameObject segment = GameObject.Instantiate(linePrefab);
			segment.transform.parent = slotsSubView.viewAnchors.middleCenter.transform;
			segments.Add(segment);
			tk2dSprite lineSeg=segment.GetComponent<tk2dSprite>();
			lineSeg.SetSprite("CM_Line0"+Mathf.Abs(dif));
			GameObject fx=lineSeg.transform.Find(fxs[Mathf.Abs(dif)]).gameObject;
			fx.SetActive(true);
			if(dif>0)
			{
				lineSeg.FlipX=true;
				Vector3 rotation=fx.transform.rotation.eulerAngles;
				rotation.y=180;
				fx.transform.rotation=Quaternion.Euler(rotation);
			}
			// x falls midway between reels i and i+1 (with 5 reels, i=0 gives -1.5 widths from
			// centre); y is the midpoint of the two rows, one symbol lower, e.g. rows 2 then 1
			// give 0.5 heights plus the offset.
			segment.transform.localPosition = new Vector3((i+1)*symbolWidth-payLineSymbolIndicies.Count*symbolWidth/2f,y1*symbolHeight + reelsCenterOffsetToScreenCenter - symbolHeight + symbolHeight * heightOffset,-65.0f);
		}


	}

	public IEnumerator TracePayline (int paylineMask, Color color, bool showParticles = false, string gameName = "", Action<GameObject, bool, float, float> createBoxParticle = null, long paylineWin = 0, string suit = null)
	{
		yield return null;
	}
}
