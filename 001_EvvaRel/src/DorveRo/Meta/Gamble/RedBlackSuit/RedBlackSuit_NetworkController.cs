/*
 * Sends a red/black/suit choice and its wager to the host game's gamble exchange endpoint and
 * reports the result through callbacks. coSendChoiceRequest passes three lambdas to
 * NetworkManager.PerformRequest. One builds the POST body and the transaction. One reads the typed
 * response and calls completionCallback with whether the wager was won, the revealed card and
 * whether another round is allowed. One logs a network error and calls failureCallback. The
 * coroutine finishes when PerformRequest does.
 */
using System;
using System.Collections;
using System.Linq;
using DorveRo;
using DorveRo.Network;
using DorveRo.Network.Models.Gamble;
using UnityEngine;
using System.Diagnostics;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
    public class RedBlackSuit_NetworkController : MonoBehaviour
    {
        public delegate void WagerCompletionDelegate(bool wagerWon, RedBlackSuit_Card.CardValue revealedCardValue, bool canPlayAgain);
        public delegate void WagerFailureDelegate();

        /// <summary>
        /// Lowercases the host game name to look up its endpoint, then joins the endpoint and each
        /// component with slashes. With "gambleexchange" the relative Uri is the endpoint followed
        /// by /gambleexchange.
        /// </summary>
        private Uri GetPath(string hostGameName, params object[] pathComponents)
        {
            var networkManager = NetworkManager.Instance;
            var url = networkManager.GetEndpoint(hostGameName.ToLowerInvariant());
            var path = string.Join("/", (new[] { url }.Concat(pathComponents).Select(obj => obj.ToString())).ToArray());
            var uri = new Uri(path, UriKind.Relative);
            return uri;
        }

        public IEnumerator coSendChoiceRequest(string hostGameName, RedBlackSuit_Dialog.Choice choice, decimal wager, WagerCompletionDelegate completionCallback = null, WagerFailureDelegate failureCallback = null)
        {
            yield return StartCoroutine(NetworkManager.Instance.PerformRequest(
                () =>
                {
                    var data = new RedBlackSuit_ChoiceRequest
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

					// A single suit choice carries multiplier base 4. Red, Black and any other
					// value carry 2.
					switch (choice) {
						case RedBlackSuit_Dialog.Choice.Heart:
						case RedBlackSuit_Dialog.Choice.Diamond:
						case RedBlackSuit_Dialog.Choice.Spade:
						case RedBlackSuit_Dialog.Choice.Club:
							data.RedBlackSuit[0].MultiplierBaseForGame = 4;
							break;

						case RedBlackSuit_Dialog.Choice.Red:
						case RedBlackSuit_Dialog.Choice.Black:
						default:
							data.RedBlackSuit[0].MultiplierBaseForGame = 2;
							break;
					}

                    var request = RequestBuilder.Post(
                      GetPath(hostGameName, "gambleexchange"),
                      data
                    );

                    return new Transaction<RedBlackSuit_ChoiceResult>(request, null, true);
                },
                transaction => {
                    try {
                        // With no completion callback, the response is not read. A null response
                        // only logs a warning, and the callback is not called.
                        if (completionCallback != null) {
                            var response = (transaction as Transaction<RedBlackSuit_ChoiceResult>).Response;
                            if(response != null) {
                                completionCallback(response.WagerWon, RedBlackSuit_Card.StringToCardValue(response.Card), response.CanPlayAgain);
                            }
							else {
								Trace.TraceWarning("RESULT was null");
							}
                        }
                    } catch (Exception e) {
                        // Exceptions from the card conversion or the callback are logged and then
                        // rethrown.
                        Trace.TraceError("AN EXCEPTION OCCURRED {0}\n{1}", e.Message, e.StackTrace);
                        throw e;
                    }
                },
                transaction => {
                    Trace.TraceError("Unexpected network error during gamble game!");
                    if (failureCallback != null) {
                        failureCallback();
                    }
                    return false;
                }
            ));

        }
    }
}
