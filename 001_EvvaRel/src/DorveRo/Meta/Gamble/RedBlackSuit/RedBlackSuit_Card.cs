using UnityEngine;
using System;
using System.Collections.Generic;

namespace DorveRo.Meta.Gamble.RedBlackSuit {
  /// <summary>
  /// One playing card of the red/black/suit gamble. Setting its value shows the matching face from
  /// the shared sprite list that the card controller loads, one sprite per CardValue name in
  /// declaration order; Back is the face-down card.
  /// </summary>
  public class RedBlackSuit_Card : MonoBehaviour
  {
    /// <summary>
    /// Suit letter (H, D, S, C) then rank (2-10, J, Q, K, A), as the server names the cards.
    /// </summary>
    public enum CardValue
    {
      Back,
      H2, H3, H4, H5, H6, H7, H8, H9, H10, HJ, HQ, HK, HA,
      D2, D3, D4, D5, D6, D7, D8, D9, D10, DJ, DQ, DK, DA,
      S2, S3, S4, S5, S6, S7, S8, S9, S10, SJ, SQ, SK, SA,
      C2, C3, C4, C5, C6, C7, C8, C9, C10, CJ, CQ, CK, CA
    }

    /// <summary>
    /// Shared by every card; null until the controller has loaded the sprites.
    /// </summary>
    public static List<Sprite> cardSprites;

    private CardValue _cardValue = CardValue.Back;

    public CardValue cardValue
    {
      get { return _cardValue; }
      set
      {
        _cardValue = value;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null && cardSprites != null && (int)value < cardSprites.Count)
        {
          spriteRenderer.sprite = cardSprites[(int)value];
        }
      }
    }

    /// <summary>
    /// Case-insensitive; a name that is no card gives Back.
    /// </summary>
    public static CardValue StringToCardValue(string cardName)
    {
      CardValue value;
      if (!string.IsNullOrEmpty(cardName) && Enum.TryParse(cardName.Trim(), true, out value) && Enum.IsDefined(typeof(CardValue), value))
      {
        return value;
      }
      return CardValue.Back;
    }
  }
}
