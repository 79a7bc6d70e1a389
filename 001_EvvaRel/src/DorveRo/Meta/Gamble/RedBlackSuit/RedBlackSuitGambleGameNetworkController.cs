/*
 * Sends one gamble choice to the server as a POST to the host game's gambleexchange path and hands
 * the result back through delegates. coSendChoiceRequest builds a request holding a single choice
 * with its name, the wager and a multiplier base. On success it converts the reply's card string
 * and reports the win, the card and whether play may continue; on failure it logs and calls the
 * failure delegate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using DorveRo.Network;
using DorveRo.Network.Models.Gamble;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
  public class RedBlackSuitGambleGameNetworkController : MonoBehaviour
  {
    /// <summary>
    /// Joins the endpoint root and each component with "/" and returns the result as a relative
    /// Uri; for a root R and the component "gambleexchange" the path is "R/gambleexchange".
    /// </summary>
    private Uri GetPath(string hostGameName, params object[] pathComponents)
    {
      var root = DorveRo.Network.NetworkManager.Instance.GetEndpoint(hostGameName);
      var path = string.Join("/", Enumerable.Repeat<object>(root, 1).Concat(pathComponents).Select(obj => obj.ToString()).ToArray());

      return new Uri(path, UriKind.Relative);
    }

    public delegate void WagerCompletionDelegate(bool wagerWon, RedBlackSuit_Card.CardValue revealedCardValue, bool canPlayAgain);
    public delegate void WagerFailureDelegate();

    public IEnumerator coSendChoiceRequest(string hostGameName, RedBlackSuitGambleGameDialog.Choice choice, decimal wager, WagerCompletionDelegate completionCallback = null, WagerFailureDelegate failureCallback = null)
    {
      yield return StartCoroutine(NetworkManager.Instance.PerformRequest(
        () =>
        {
          var requestModel = new RedBlackSuit_ChoiceRequest
          {
            RedBlackSuit = new RedBlackSuit_ChoiceRequest.PlayerChoice[]
            {
              new RedBlackSuit_ChoiceRequest.PlayerChoice
              {
                Choice = choice.ToString(),
                IKnowMyWager = wager
              }
            }
          };

          // Suit choices use base 4, matching the dialog's four-times payout; Red, Black and any
          // other value, None included, use 2.
          switch(choice)
          {
            case RedBlackSuitGambleGameDialog.Choice.Hearts:
            case RedBlackSuitGambleGameDialog.Choice.Diamonds:
            case RedBlackSuitGambleGameDialog.Choice.Spades:
            case RedBlackSuitGambleGameDialog.Choice.Clubs:
              requestModel.RedBlackSuit[0].MultiplierBaseForGame = 4;
              break;
            case RedBlackSuitGambleGameDialog.Choice.Red:
            case RedBlackSuitGambleGameDialog.Choice.Black:
            default:
              requestModel.RedBlackSuit[0].MultiplierBaseForGame = 2;
              break;
          }

          RequestBuilder request = RequestBuilder.Post(GetPath(hostGameName, "gambleexchange"), requestModel);

          return new Transaction<RedBlackSuit_ChoiceResult>(request, null);
        },
        (transaction) =>
        {
          // With no completion callback the response is never read.
          if (completionCallback != null)
          {
            var response    = (transaction as Transaction<RedBlackSuit_ChoiceResult>).Response;
            completionCallback(response.WagerWon, RedBlackSuit_Card.StringToCardValue(response.Card), response.CanPlayAgain);
          }
        },
        (transaction) =>
        {
          // Logs, calls the failure callback if one was given, and returns false to
          // PerformRequest.
          PSLog.LogError("Unexpected network error during gamble game!");
          if (failureCallback != null)
            failureCallback();

          return false;
        }
      ));
    }

  }
}
