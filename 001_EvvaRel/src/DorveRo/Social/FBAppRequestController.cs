/*
 * Fetches the logged-in player's Facebook app requests, caches the gift requests among them,
 * deletes the surplus on Facebook, and sends gift requests to friends. The constructor hands
 * RetrieveFBAppRequests and SendGiftEventCallback to EventController under the two gifting events.
 * A fetch runs RetrieveFBAppRequests, then FBAppRequestResponseCallback, then ParseResponseData,
 * which adds unseen gift requests to giftRequests, sorts them and calls PruneGiftRequests.
 * Requests that pruning drops go through ResolveRequests into DeleteUserFacebookRequests as one
 * Graph API batch of DELETE calls. Each of the three Facebook calls first checks IsLoggedIn and,
 * when the player is not logged in, only logs an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Facebook;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Meta.Events;
using DorveRo.Network;
using DorveRo.Network.Models;
using UnityEngine;
using HttpMethod = Facebook.HttpMethod;

namespace DorveRo.Social
{
  /// <summary>
  /// Keeps the current player's incoming gift requests and deletes, on the server, any it drops.
  /// It answers the gifting events: GetFBAppRequests fetches the requests, SendGiftAppRequest sends
  /// a gift request to the chosen friend.
  /// </summary>
  public class FBAppRequestController
  {
    /// <summary>
    /// Upper bound on cached gift requests, passed as finalCount to PruneGiftRequests; beyond this,
    /// requests are deleted on Facebook.
    /// </summary>
    public const int FRIEND_GIFT_QUANTITY = 5;

    // Number of days that your requests stick around for before they expire
    public const int DAYS_TO_EXPIRE_REQUEST = 30;

    private const string giftRequestBodyFormat = "{0} sent you a gift of {1}!";
    private const string giftRequestTitle = "You were just gifted!";

    /// <summary>
    /// Cache of gift requests, filled by ParseResponseData and replaced wholesale by
    /// PruneGiftRequests, so other code should not hold on to the list instance.
    /// </summary>
    private List<FBAppRequest> giftRequests;

    public FBAppRequestController()
    {
      this.giftRequests = new List<FBAppRequest>();
      EventController.OnEvent(GiftingEvents.getFBAppRequests, this.RetrieveFBAppRequests);
      EventController.OnEvent<GiftingDataInfo, FacebookUserInfo, int>(GiftingEvents.sendGift, this.SendGiftEventCallback);
    }

    /// <summary>
    /// Clears cached application data.
    /// </summary>
    private void ClearData()
    {
      this.giftRequests.Clear();
    }

    // SendGiftEventCallback
    private void SendGiftEventCallback(GiftingDataInfo giftData, FacebookUserInfo fbUserInfo, int userLevel)
    {
      Trace.TraceInformation("Send gift event received with data: " + giftData.ToString());

      // Construct data object for Facebook request
      string dataString = JsonConvert.SerializeObject(giftData);
      Trace.TraceInformation("Sending app request with data: " + dataString);

      // The gift data is serialized twice, first on its own and then inside the FBRequestData
      // wrapper, so the request's data payload holds the gift JSON as a string field.
      FBRequestData toFacebookRequest = new FBRequestData(FBRequestData.FBAppRequestPlatform.Mobile, FBRequestData.FBAppRequestType.Gift, dataString);

      // Construct jsonData for Facebook app request call
      string jsonData = JsonConvert.SerializeObject(toFacebookRequest);
      Trace.TraceInformation("Sending app request with format: " + jsonData);

      // message for Facebook request 
      string message = string.Format(giftRequestBodyFormat, Singleton<IFacebookManager, FacebookManager>.Instance.CurrentUser.Name, (int)giftData.CreditsValue);
      string title = giftRequestTitle;

      // The callback only logs; a null result or an error string leads to no retry and no change
      // to local state.
      this.PostUserFacebookRequests(title, message, postRequestResult => {
          if (postRequestResult != null)
          {
            if (!string.IsNullOrEmpty(postRequestResult.Error))
            {
              Trace.TraceError(postRequestResult.Error);
            }
            else
            {
              Trace.TraceInformation("Received successfull send gift callback, response was: " + postRequestResult.Text);
            }
          }
      }, jsonData, new List<string>() { fbUserInfo.UserId.ToString() } /*To*/, null, null, string.Empty);
    }

    /// <summary>
    /// Posts the user facebook requests.
    /// </summary>
    /// <param name="title">The title of the request</param>
    /// <param name="message">The message of the request</param>
    /// <param name="postProcessCallback">The Facebook callback</param>
    /// <param name="data">The data to use for the request</param>
    /// <param name="toFBIDs">The ids</param>
    /// <param name="excludeIDsForDialog">The ids to exclude for Facebook Dialog.</param>
    /// <param name="maxRecipients">The maximum number of recipients.</param>
    private void PostUserFacebookRequests(string title, string message, FacebookDelegate postProcessCallback, string data, List<string> toFBIDs, List<string> excludeIDsForDialog, int? maxRecipients, string filters)
    {
      // When the player is not logged in, FB.AppRequest is never called, so postProcessCallback
      // never runs.
      if (Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
      {
        // A null recipient or exclude list stays null instead of becoming an empty array.
        string[] toIDs = null;
        string[] excludeIDs = null;
        if (toFBIDs != null)
        {
          toIDs = toFBIDs.ToArray();
        }

        if (excludeIDsForDialog != null)
        {
          excludeIDs = excludeIDsForDialog.ToArray();
        }

        Trace.TraceInformation("[PostUserFacebookRequests] - Message: " + message + " title: " + title + " data: " + data + " toIDs: " + toIDs.ToString());
        // The third argument, the filters slot of FB.AppRequest, is always null here.
        FB.AppRequest(message, toIDs, null, excludeIDs, maxRecipients, data, title, postProcessCallback);
      }
      else
      {
        Trace.TraceError("[SocialManager:PostUserFacebookRequests] - tried to post user Facebook requests when not logged in.");
      }
    }

    /// <summary>
    /// Builds one entry of a Graph API batch. For example, relativeURL "123" with fields
    /// ["id","from"] gives {"method":"GET", "relative_url":"123?fields=id,from"}; with null or
    /// empty fields no query string is added.
    /// </summary>
    public static string ConstructFacebookBatchRequestString(string relativeURL, IList<string>fields, string method = "GET")
    {
      var builder = new StringBuilder("{\"method\":\"" + method + "\", \"relative_url\":\"" + relativeURL);
      if (fields != null && fields.Count > 0)
      {
        builder.Append("?fields=");
        foreach(string field in fields)
        {
          builder.Append(field);
          builder.Append(',');
        }
        //remove last comma
        builder.Remove(builder.Length - 1, 1);
      }
      builder.Append("\"}");
      return builder.ToString();
    }

    /// <summary>
    /// Deletes the user facebook requests.
    /// </summary>
    /// <param name="requestIDList">The request identifier list.</param>
    /// <param name="responseHandler">The response handler to be called after the call is processed.</param>
    public void DeleteUserFacebookRequests(IList<string> requestIDList, FacebookDelegate responseHandler)
    {
      // An empty list returns at once and responseHandler is not called; a null list throws here.
      if (requestIDList.Count == 0)
      {
        return;
      }
      if (Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
      {
        // Despite its name, the flag turns true once the first entry is written, so every later
        // entry gets a leading comma.
        bool first = false;
        StringBuilder sb = new StringBuilder("[");
        foreach(string id in requestIDList)
        {
          if (first) {
            sb.Append(",");
          } else {
            first = true;
          }
          // Each request id is used as the relative URL of a DELETE entry, so ids "1" and "2" give
          // [{"method":"DELETE", "relative_url":"1"},{"method":"DELETE", "relative_url":"2"}].
          sb.Append(ConstructFacebookBatchRequestString(id, null, "DELETE"));
        }
        sb.Append("]");
        Trace.TraceInformation("DeleteUserFacebookRequests: batchString=" + sb);
        // The whole batch goes in one POST, so the handler is called once for all the deletions.
        FB.API("/v2.2/me", HttpMethod.POST, responseHandler,
            new Dictionary<string, string>() { { "batch", sb.ToString() }, { "access_token", FB.AccessToken } });
      }
      else
      {
        Trace.TraceError("DeleteUserFacebookRequests: Attempt to user Facebook requests when not logged in to Facebook.");
      }
    }

    private void SortRequestsByTimeStamp()
    {
      // Sorts oldest first, comparing only the calendar date, so requests from the same day count
      // as equal, and List.Sort does not keep their relative order.
      this.giftRequests.Sort((lhs, rhs) => lhs.RequestDateTime.Date.CompareTo(rhs.RequestDateTime.Date));
    }

    private void ParseResponseData(Dictionary<string, object> responseData)
    {
      try
      {
        // A "data" value that is not a List<object> throws InvalidCastException, which the catch
        // below handles by clearing the cache.
        List<object> requestNodes = (List<object>)responseData["data"];
        if (requestNodes != null)
        {
          List<FBAppRequest> badRequests = new List<FBAppRequest>();
          foreach (var requestNode in requestNodes)
          {
            var requestResult = requestNode as Dictionary<string, object>;
            var requestInfo = new FBAppRequest(requestResult);

            // Requests with no request data or an Unknown type are counted in the log only; they
            // are not added to the cache or deleted.
            if (requestInfo.RequestData == null || requestInfo.RequestData.RequestType == FBRequestData.FBAppRequestType.Unknown)
            {
              badRequests.Add(requestInfo);
            }
            else
            {
              if (requestInfo.RequestData.RequestType == FBRequestData.FBAppRequestType.Gift)
              {
                // Appended unless already held, not replacing earlier entries; pruning then drops
                // repeats by sender.
                if (!this.giftRequests.Any(r => r.RequestId == requestInfo.RequestId))
                {
                  this.giftRequests.Add(requestInfo);
                }
              }
            }
          }

          // Sorting must come before pruning, because PruneGiftRequests keeps the first request it
          // meets for each sender and cap slot.
          this.SortRequestsByTimeStamp();
          int prunedRequests = this.PruneGiftRequests(FRIEND_GIFT_QUANTITY);

          if (badRequests.Count > 0)
          {
            Trace.TraceInformation("[FBAppRequestManager] -RetrieveFBAppRequests - " + badRequests.Count + " Bad requests found");
          }

          // Cached count plus pruned count gives the number held before pruning, e.g. 5 kept and 2
          // pruned logs "2 of 7".
          Trace.TraceInformation("[FBAppRequestManager] -RetrieveFBAppRequests finished - gift Requests Pruned: "
              + prunedRequests + " of " + (this.giftRequests.Count + prunedRequests));
        }
        else
        {
          Trace.TraceError("[FBAppRequestManager] - List<object> of requestNodes came out null");
        }
      }
      catch (Exception e)
      {
        // Any parsing failure empties the whole cache, not just the entries from this response.
        ClearData();
        Trace.TraceError("[FBAppRequestManager] - Error parsing response data in RetrieveFBAppRequests(): " + e);
      }
    }

    internal void RetrieveFBAppRequests()
    {
      if (Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
      {
        // The Graph API response is handled in FBAppRequestResponseCallback.
        FB.API(
            "/v2.2/me/apprequests",
            HttpMethod.GET,
            FBAppRequestResponseCallback,
            new Dictionary<string, string>() { { "access_token", FB.AccessToken } });
      }
      else
      {
        Trace.TraceError("[SocialManager:GetUserFacebookRequests] - tried to get user Facebook requests when not logged in.");
      }
    }

    private void FBAppRequestResponseCallback(FBResult fbResult)
    {
      // A result carrying an error is only logged; otherwise the body text is parsed.
      if (fbResult != null && fbResult.Error != null)
      {
        Trace.TraceError("[FBAppRequestManager] - Error in RetrieveFBAppRequests: error[" + fbResult.Error + "]");
      }
      else
      {
        string responseText = fbResult.Text;
        Dictionary<string, object> responseData = JSONWrapper.Deserialize(responseText, JSONWrapper.JSONLibrary.NewtonsoftJSON) as Dictionary<string, object>;
        if (responseData != null)
        {
          // Parsing needs a "data" key and no "error" key; every other dictionary is treated as a
          // Graph error response and reads its "error" entry.
          if (!responseData.ContainsKey("error") && responseData.ContainsKey("data"))
          {
            this.ParseResponseData(responseData);
          }
          else
          {
            IDictionary<string, object> errors = (IDictionary<string, object>)responseData["error"];
            Trace.TraceInformation("[FBAppRequestManager] - Error Response returned from RetrieveFBAppRequests(): " + errors["message"]);
          }
        }
        else
        {
          Trace.TraceError("[FBAppRequestManager] - Error deserializing Response Data from RetrieveFBAppRequests(): response[" + responseText + "]");
        }
      }
    }

    private int PruneGiftRequests(int finalCount)
    {
      Dictionary<string, FBAppRequest> requestMap = new Dictionary<string, FBAppRequest>();
      List<FBAppRequest> badRequests = new List<FBAppRequest>();

      // Requests dated 30 days or more before now (UTC) count as expired.
      DateTime expiredData = DateTime.UtcNow.AddDays(-1 * DAYS_TO_EXPIRE_REQUEST);
      foreach(FBAppRequest request in giftRequests)
      {
        // A request is kept only if it is unexpired, its sender has none kept yet, and the cap is
        // not reached; a negative finalCount removes the cap. For example, with a cap of 5, seven
        // fresh requests from seven senders keep the first five and drop two.
        if (request.RequestDateTime > expiredData && !requestMap.ContainsKey(request.FromId.ToString()) && (finalCount <= -1 || requestMap.Count < finalCount))
        {
          requestMap.Add(request.FromId.ToString(), request);
        }
        else
        {
          badRequests.Add(request);
        }
      }

      // Dictionary enumeration order is not guaranteed by .NET, so the date order from
      // SortRequestsByTimeStamp is not a documented property of the new list.
      this.giftRequests = requestMap.Values.ToList();

      int prunedRequests = badRequests.Count;
      // Dropped requests are deleted on Facebook, and the count returned is how many were dropped,
      // whether or not the deletions succeed.
      this.ResolveRequests(badRequests);
      return prunedRequests;
    }

    private void ResolveRequests(List<FBAppRequest> requestList, FacebookDelegate callback = null)
    {
      List<string> idList = new List<string>();
      foreach (FBAppRequest request in requestList)
      {
        idList.Add(request.RequestId.ToString());
      }

      if (idList.Count > 0)
      {
        // The lambda runs only if the batch call is made, which needs a non-empty list and a
        // logged-in player; otherwise callback is never invoked.
        this.DeleteUserFacebookRequests(idList, result =>
        {
          Trace.TraceInformation("[FBAppRequestManager]- ResolveRequests() - number of requests:" + requestList.Count);
          foreach (FBAppRequest request in requestList)
          {
            Trace.TraceInformation("DeleteUsersResult: request from " + request.FromName);
            // Runs on every response, whether or not the deletion succeeded; requests no longer in
            // the cache are simply not found.
            this.giftRequests.Remove(request);
          }
          if (callback != null)
          {
            callback.Invoke(result);
          }
        });
      }
      else if (callback != null)
      {
        // With nothing to delete, callback still gets an FBResult whose error text says no call
        // was made.
        callback.Invoke(new FBResult(string.Empty, "Error: Facebook not called, because there are No requests to delete"));
      }
    }
  }
}
