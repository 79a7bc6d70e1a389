/*
 * Pick logic where each choice awards either a reel symbol or a number of free spins, read from
 * the pick-game and free-spin models of the game manager. A value is encoded as a symbol name from
 * the spin metadata list, or as the free-spin prefix followed by the count (for example
 * "FreeSpin8"). GetNextPickValue stores the chosen value and marks the pick as made;
 * SetAwardPlaqueMessages and SendPickClaimRequest then branch on that stored value, on whether a
 * free-spin state model exists and on PickClaimIsOffPaid. Init must run first so the symbol names,
 * initial message text and plaque positions are captured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class SymbolOrFreeSpinPickerSubStrategy : APickerSubStrategy
	{
		/// <summary>
		/// Starts empty, so until Init finds symbol names every symbol index is out of range and
		/// maps to an empty value.
		/// </summary>
		protected IList<string> symbolNames = new List<string>();
		
		protected bool pickMade;

		protected AMessageStrategy awardPlaqueFreeSpinMessage;
		protected AMessageStrategy awardPlaqueSymbolWinMessage;
		protected ASlotSymbolStrategy awardPlaqueSlotSymbol;
		/// <summary>
		/// Set by GetNextPickValue and read later by the plaque, symbol and claim logic, so those
		/// must run after a pick value has been fetched.
		/// </summary>
		protected string currentPickValue = string.Empty;

		/// <summary>
		/// Placeholder inside the free-spin message text that is replaced by the award count.
		/// </summary>
		protected string freeSpinAwardedReplaceValue = "<FreeSpinsAwarded>";

		protected string initialFreeSpinMessage = string.Empty;
		
		/// <summary>
		/// Saved in Init so each plaque layout can restore the original position or centre it
		/// vertically by zeroing y.
		/// </summary>
		protected Vector3 freeSpinMessageInitialPosition = new Vector3();
		protected Vector3 slotSymbolInitialPosition = new Vector3 ();
		protected Vector3 symbolWinMessageInitialPosition = new Vector3 ();

		protected string freeSpinSymbolNamePrefix = "FreeSpin";
		protected string symbolValueObjectName = "Value";
		
		/// <summary>
		/// Defaults to true, which makes the off-paid branch win in both SetAwardPlaqueMessages and
		/// SendPickClaimRequest until changed.
		/// </summary>
		protected bool pickClaimIsOffPaid = true;
		
		public SymbolOrFreeSpinPickerSubStrategy()
		{
		}
		
		public override IEnumerator Init()
		{
			// The base Init, which registers the pick network strategy, is started but not
			// awaited.
			StartCoroutine(base.Init());

			SpinMetaDataModelStrategy spinMetaDataModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);
			
			if (spinMetaDataModel != null && spinMetaDataModel.SymbolsAtIndexPosition != null)
			{
				this.symbolNames = spinMetaDataModel.SymbolsAtIndexPosition;
			}
			
			this.pickMade = false;
			
			if (AwardPlaqueFreeSpinMessage != null)
			{
				yield return StartCoroutine(AwardPlaqueFreeSpinMessage.Init());
				// The unreplaced text is kept so each award can substitute the placeholder afresh
				// instead of editing an already filled message.
				this.initialFreeSpinMessage = AwardPlaqueFreeSpinMessage.MessageText;
				AwardPlaqueFreeSpinMessage.MessageObject.SetActive(false);
				this.freeSpinMessageInitialPosition = AwardPlaqueFreeSpinMessage.MessageObject.transform.localPosition;
			}
			
			if (AwardPlaqueSlotSymbol != null)
			{
				AwardPlaqueSlotSymbol.Init();
				AwardPlaqueSlotSymbol.SlotSymbolObject.SetActive(false);
				this.slotSymbolInitialPosition = AwardPlaqueSlotSymbol.SlotSymbolObject.transform.localPosition;
			}
			
			if (AwardPlaqueSymbolWinMessage != null)
			{
				yield return StartCoroutine(AwardPlaqueSymbolWinMessage.Init());
				AwardPlaqueSymbolWinMessage.MessageObject.SetActive(false);
				this.symbolWinMessageInitialPosition = AwardPlaqueSymbolWinMessage.MessageObject.transform.localPosition;
			}
			
			yield return null;
		}
		
		/// <summary>
		/// Symbol awards take precedence: if Sym has entries, FS is ignored. Sym[0] = 2 with symbol
		/// names [A, B, C] gives "C"; an index outside the list gives an empty value; with no Sym
		/// entries, FS[0] = 8 gives "FreeSpin8". A null pick also gives an empty value.
		/// </summary>
		protected string getPickValue(SymbolOrFreeSpinPickGameChoiceDTO pick)
		{
			string value = string.Empty;
			
			if (pick != null)
			{
				if (pick.Sym.Length > 0)
				{
					int symbolIndex = pick.Sym[0];
					
					// symbol index check since in some cases the returned symbol might not be one of the known symbols
					if (symbolIndex >= 0 && symbolIndex < symbolNames.Count)
					{
						value = symbolNames[symbolIndex];
					}
				}
				else if (pick.FS.Length > 0)
				{
					int numFS = pick.FS[0];
					value = this.FreeSpinSymbolNamePrefix + numFS;
				}
			}
			
			return value;
		}
		
		public string FreeSpinAwardedReplaceValue 
		{
			get
			{
				return this.freeSpinAwardedReplaceValue;
			}
			set
			{
				this.freeSpinAwardedReplaceValue = value;
			}
		}
		
		public AMessageStrategy AwardPlaqueFreeSpinMessage 
		{
			get
			{
				return this.awardPlaqueFreeSpinMessage;
			}
			
			set
			{
				this.awardPlaqueFreeSpinMessage = value;
			}
		}
		
		public AMessageStrategy AwardPlaqueSymbolWinMessage 
		{
			get
			{
				return this.awardPlaqueSymbolWinMessage;
			}
			
			set
			{
				this.awardPlaqueSymbolWinMessage = value;
			}
		}
		
		public ASlotSymbolStrategy AwardPlaqueSlotSymbol 
		{
			get
			{
				return this.awardPlaqueSlotSymbol;
			}
			
			set
			{
				this.awardPlaqueSlotSymbol = value;
			}
		}
		
		public string FreeSpinSymbolNamePrefix 
		{
			get
			{
				return this.freeSpinSymbolNamePrefix;
			}
			
			set
			{
				this.freeSpinSymbolNamePrefix = value;
			}
		}
		
		public string SymbolValueObjectName 
		{
			get
			{
				return this.symbolValueObjectName;
			}
			
			set
			{
				this.symbolValueObjectName = value;
			}
		}
		
		public bool PickClaimIsOffPaid
		{
			get{return pickClaimIsOffPaid;}
			set{pickClaimIsOffPaid = value;}
		}
		
		/// <summary>
		/// Only the exact string "true" sets the flag; "True", any other text or an empty array
		/// leaves it false.
		/// </summary>
		public void SetPickClaimIsOffPaid(string[] parameters)
		{
			PickClaimIsOffPaid = false;
			
			if (parameters.Length > 0)
			{
				PickClaimIsOffPaid = parameters[0] == "true";
			}
		}
		
		/// <summary>
		/// When the pick model exists, its primary choice replaces the incoming value and the pick
		/// counts as made; otherwise the incoming value (or empty for null) is passed on unchanged.
		/// </summary>
		public override string GetNextPickValue(string value)
		{
			this.currentPickValue = string.Empty;
			
			if (value != null)
			{
				this.currentPickValue = value;
			}
			
			SymbolOrFreeSpinPickModelStrategy symbolOrFreeSpinPickGameDTO = GetPickGameDTO();
			
			if (symbolOrFreeSpinPickGameDTO != null)
			{
				this.currentPickValue = getPickValue(symbolOrFreeSpinPickGameDTO.Primary);
				
				this.pickMade = true;
			}
			
			return this.currentPickValue;
		}
		
		/// <summary>
		/// Alternates are appended to the incoming list itself rather than a copy; an alternate
		/// with an unknown symbol index adds an empty string.
		/// </summary>
		public override List<string> GetUnpickedValues(List<string> values)
		{
			List<string> unpickedValues = new List<string>();
			
			if (values != null)
			{
				unpickedValues = values;
			}
			
			SymbolOrFreeSpinPickModelStrategy symbolOrFreeSpinPickGameDTO = GetPickGameDTO();
			
			if (symbolOrFreeSpinPickGameDTO != null)
			{
				foreach (SymbolOrFreeSpinPickGameChoiceDTO alternate in symbolOrFreeSpinPickGameDTO.Alternates)
				{
					string unpickedValue = getPickValue(alternate);
					unpickedValues.Add(unpickedValue);
				}
			}
			
			return unpickedValues;
		}
		
		/// <summary>
		/// Any value containing the prefix is treated as free spins: "FreeSpin5" leaves "5", which
		/// is written to the text mesh on the "Value" child of the free-spin symbol before that
		/// symbol is shown. Other values are shown by name.
		/// </summary>
		public override void DisplayPickValue(ASlotSymbolStrategy slotSymbol, string pickValue)
		{
			if (pickValue.Contains(this.FreeSpinSymbolNamePrefix))
			{
				string prefixLengintString = pickValue.Replace(this.FreeSpinSymbolNamePrefix, string.Empty);
				
				GameObject freeSpinSymbol = slotSymbol.SymbolDictionary[this.FreeSpinSymbolNamePrefix];
				
				if (freeSpinSymbol != null)
				{
					Transform freeSpinValueTransform = freeSpinSymbol.transform.Find(SymbolValueObjectName);
					
					if (freeSpinValueTransform)
					{
						tk2dTextMesh freeSpinValueTextMesh = freeSpinValueTransform.gameObject.GetComponent<tk2dTextMesh>();
						
						if (freeSpinValueTextMesh != null)
						{
							tk2dTextMeshUtils.SetText(freeSpinValueTextMesh, prefixLengintString);
						}
					}
					
					slotSymbol.DisplaySymbol(this.FreeSpinSymbolNamePrefix);
				}
			}
			else
			{
				slotSymbol.DisplaySymbol(pickValue);
			}
		}
		
		/// <summary>
		/// One pick per round: 1 until GetNextPickValue has found the pick model, then 0.
		/// </summary>
		public override int GetPicksRemaining()
		{
			int picksRemaining = this.pickMade ? 0 : 1;
			
			return picksRemaining;
		}
		
		/// <summary>
		/// Three layouts: off-paid with a free-spin state shows the awarded count from the model
		/// plus symbol and win message at their original positions; otherwise a free-spin pick
		/// shows "+count" centred with the symbol and win message hidden; any other case hides the
		/// free-spin message and centres the symbol and win message.
		/// </summary>
		public override IEnumerator SetAwardPlaqueMessages()
		{
			Vector3 centeredPosition;
			
			if (ModelHasFreeSpinState() && this.PickClaimIsOffPaid)
			{
				FreeSpinStateModelStrategy freeSpinState = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
				
				if (freeSpinState != null)
				{
					if (freeSpinState.returnedFreeSpins != null)
					{
						// The count comes from the free-spin state model, not from the picked
						// value, and this layout is skipped entirely when returnedFreeSpins is
						// null.
						int numFreeSpins = (int)freeSpinState.returnedFreeSpins;
						
						if (AwardPlaqueFreeSpinMessage != null)
						{
							string message = this.initialFreeSpinMessage.Replace(FreeSpinAwardedReplaceValue, numFreeSpins.ToString());
							AwardPlaqueFreeSpinMessage.MessageText = message;
							
							yield return StartCoroutine(AwardPlaqueFreeSpinMessage.ShowMessage());
							
							AwardPlaqueFreeSpinMessage.MessageObject.transform.localPosition = this.freeSpinMessageInitialPosition;
							AwardPlaqueFreeSpinMessage.MessageObject.SetActive(true);
						}
						
						if (AwardPlaqueSlotSymbol != null)
						{
							DisplayAwardPlaqueSlotSymbol();
							AwardPlaqueSlotSymbol.SlotSymbolObject.transform.localPosition = this.slotSymbolInitialPosition;
							AwardPlaqueSlotSymbol.SlotSymbolObject.SetActive(true);
						}
						
						if (AwardPlaqueSymbolWinMessage != null)
						{
							yield return StartCoroutine(AwardPlaqueSymbolWinMessage.ShowMessage());
							
							AwardPlaqueSymbolWinMessage.MessageObject.transform.localPosition = (this.symbolWinMessageInitialPosition);
							AwardPlaqueSymbolWinMessage.MessageObject.SetActive(true);
						}
					}
				}
			}
			else if (ModelHasFreeSpinState() && this.currentPickValue.Contains(this.FreeSpinSymbolNamePrefix))
			{
				// For a pick of "FreeSpin5" this yields "5", shown as "+5" in the message.
				string numFreeSpinsString = this.currentPickValue.Replace(this.FreeSpinSymbolNamePrefix, string.Empty);
								
				if (AwardPlaqueFreeSpinMessage != null)
				{
					string message = this.initialFreeSpinMessage.Replace(FreeSpinAwardedReplaceValue, "+" + numFreeSpinsString);
					AwardPlaqueFreeSpinMessage.MessageText = message;
					
					yield return StartCoroutine(AwardPlaqueFreeSpinMessage.ShowMessage());
					
					centeredPosition = this.freeSpinMessageInitialPosition;
					centeredPosition.y = 0f;
					AwardPlaqueFreeSpinMessage.MessageObject.transform.localPosition = centeredPosition;
					AwardPlaqueFreeSpinMessage.MessageObject.SetActive(true);
				}
				
				if (AwardPlaqueSlotSymbol != null)
				{
					AwardPlaqueSlotSymbol.SlotSymbolObject.SetActive(false);
				}
				
				if (AwardPlaqueSymbolWinMessage != null)
				{
					AwardPlaqueSymbolWinMessage.MessageObject.SetActive(false);
				}
			}
			else
			{
				if (AwardPlaqueFreeSpinMessage != null)
				{
					AwardPlaqueFreeSpinMessage.Init();
					AwardPlaqueFreeSpinMessage.MessageObject.SetActive(false);
				}
				
				if (AwardPlaqueSlotSymbol != null)
				{
					DisplayAwardPlaqueSlotSymbol();
					centeredPosition = this.slotSymbolInitialPosition;
					centeredPosition.y = 0f;
					AwardPlaqueSlotSymbol.SlotSymbolObject.transform.localPosition = centeredPosition;
					AwardPlaqueSlotSymbol.SlotSymbolObject.SetActive(true);
				}
				
				if (AwardPlaqueSymbolWinMessage != null)
				{
					yield return StartCoroutine(AwardPlaqueSymbolWinMessage.ShowMessage());
					
					centeredPosition = this.symbolWinMessageInitialPosition;
					centeredPosition.y = 0f;
					AwardPlaqueSymbolWinMessage.MessageObject.transform.localPosition = centeredPosition;
					AwardPlaqueSymbolWinMessage.MessageObject.SetActive(true);
				}
			}

			yield return null;
		}
		
		/// <summary>
		/// A known symbol name is shown by its index in the metadata list; anything else, such as a
		/// free-spin value, is passed by name.
		/// </summary>
		protected void DisplayAwardPlaqueSlotSymbol()
		{
			if (symbolNames.Contains(currentPickValue))
			{
				int symbolIndex = symbolNames.IndexOf(currentPickValue);
				AwardPlaqueSlotSymbol.DisplaySymbol(symbolIndex, -1, -1, true);
			}
			else
			{
				AwardPlaqueSlotSymbol.DisplaySymbol(currentPickValue, -1, -1, true);	
			}
		}
		
		/// <summary>
		/// When the free-spin model has a returned count, both remaining and total free spins are
		/// set to it before the request. Then exactly one request is sent: off-paid takes priority,
		/// then a free-spin pick, and any other pick is claimed as a symbol-as-wild request.
		/// </summary>
		public override IEnumerator SendPickClaimRequest()
		{
			if (ModelHasFreeSpinState())
			{
				FreeSpinStateModelStrategy freeSpinState = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
				
				if (freeSpinState != null)
				{
					if (freeSpinState.returnedFreeSpins != null)
					{
						GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("FreeSpinsRemaining", freeSpinState.returnedFreeSpins.Value);
						GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("FreeSpinsTotal", freeSpinState.returnedFreeSpins.Value);
					}
				}
			}
			
			if (PickClaimIsOffPaid)
			{
				yield return StartCoroutine(NetworkController.GetInstance().processRequest("PickNetworkStrategy", "SendPickClaimOffPaidRequest"));
			}
			else if (currentPickValue.Contains(this.FreeSpinSymbolNamePrefix))
			{
				yield return StartCoroutine(NetworkController.GetInstance().processRequest("PickNetworkStrategy", "SendPickClaimFreeSpinsRequest"));
			}
			else
			{
				yield return StartCoroutine(NetworkController.GetInstance().processRequest("PickNetworkStrategy", "SendPickClaimSymbolAsWildRequest"));
			}
			
			yield return null;
		}
		
		/// <summary>
		/// True whenever the free-spin state model can be found, whether or not it holds a returned
		/// count.
		/// </summary>
		protected bool ModelHasFreeSpinState()
		{
			FreeSpinStateModelStrategy freeSpinState = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
			
			if (freeSpinState != null)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns null when no pick-game model is present, which callers treat as no pick
		/// available.
		/// </summary>
		protected SymbolOrFreeSpinPickModelStrategy GetPickGameDTO()
		{
			SymbolOrFreeSpinPickModelStrategy symbolOrFreeSpinPickGameDTO = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SymbolOrFreeSpinPickModelStrategy>(string.Empty, string.Empty, true);
			
			return symbolOrFreeSpinPickGameDTO;
		}
	}
}
