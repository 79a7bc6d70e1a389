/*
 * Callback-based contract for the social backend. It connects, fetches strip friends with or
 * without a journey filter, previews association data for a token, and associates Facebook under a
 * migration strategy, reporting each result through success or failure callbacks.
 */
using System;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Social
{
    public interface ISocialServer
    {
        void Connect(Action onComplete);
        void GetStripFriends(Action<IList<IStripFriend>> onSuccess, Action onFailure);

        void GetStripFriendsByJourney(string journey, Action<IList<IStripFriend>> onSuccess, Action onFailure);

        void GetAssociationData(string token, Action<CredentialsPreview> success, Action failure);
        void AssociateFacebook(string token, CredentialsRequest.MigrationStrategy_ migrationStrategy, Action<CredentialsResponse> onSuccess, Action onFailure);
    }
}
