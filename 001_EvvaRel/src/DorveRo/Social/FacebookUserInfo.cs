/*
 * Builds the user record either from a parsed Graph API reply or from values given directly. Both
 * constructors leave no string null and always create a ProfilePicture, so callers can read these
 * without checks. Neither constructor sets Permissions, so it stays null until a caller assigns
 * it.
 */
using System;
using System.Collections.Generic;
using DorveRo.Helpshift;

namespace DorveRo.Social
{
    /// <summary>
    /// A Facebook user as the Graph API describes them: the fields id, name, email,
    /// picture.data.url and installed, read from the parsed reply.
    /// </summary>
    public class FacebookUserInfo : IFacebookUser
    {
        /// <summary>
        /// facebookData is the parsed user object; a missing field stays empty, a missing or
        /// non-numeric id gives 0.
        /// </summary>
        public FacebookUserInfo(object facebookData)
        {
            // Anything that is not a string-keyed dictionary, null included, is read as an empty
            // object.
            IDictionary<string, object> data = facebookData as IDictionary<string, object> ?? new Dictionary<string, object>();
            long id;
            long.TryParse(Read(data, "id"), out id);
            UserId = id;
            Name = Read(data, "name");
            Email = Read(data, "email");
            object installed;
            // Convert.ToBoolean keeps a bool as it is and counts a number as true when it is
            // non-zero. A string is accepted only if it reads true or false in any letter case;
            // any other string throws FormatException.
            AppInstalled = data.TryGetValue("installed", out installed) && installed != null && Convert.ToBoolean(installed);

            string pictureUrl = string.Empty;
            object picture;
            // Each level of picture.data.url is type-checked before the cast, so a picture given
            // as a plain string leaves the URL empty.
            if (data.TryGetValue("picture", out picture) && picture is IDictionary<string, object>)
            {
                object pictureData;
                if (((IDictionary<string, object>)picture).TryGetValue("data", out pictureData) && pictureData is IDictionary<string, object>)
                {
                    pictureUrl = Read((IDictionary<string, object>)pictureData, "url");
                }
            }
            ProfilePicture = new ProfilePictureComponent(pictureUrl);
        }

        public FacebookUserInfo(long userId, string name, string email, bool appInstalled)
        {
            UserId = userId;
            // A null name or email becomes empty, matching what the dictionary constructor gives
            // for a missing field.
            Name = name ?? string.Empty;
            Email = email ?? string.Empty;
            AppInstalled = appInstalled;
            ProfilePicture = new ProfilePictureComponent(string.Empty);
        }

        [IsHelpshiftMetaData]
        public long UserId { get; private set; }

        [IsHelpshiftMetaData]
        public string Name { get; private set; }

        [IsHelpshiftMetaData]
        public string Email { get; private set; }

        public PermissionsComponent Permissions { get; set; }

        public bool AppInstalled { get; set; }

        public ProfilePictureComponent ProfilePicture { get; set; }

        private static string Read(IDictionary<string, object> data, string key)
        {
            object value;
            return data.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }
    }
}
