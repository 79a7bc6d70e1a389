using UnityEngine;

namespace DorveRo.Social
{
    /// <summary>
    /// A Facebook user's profile picture: where it is, and the image once it has been downloaded.
    /// </summary>
    public class ProfilePictureComponent
    {
        public ProfilePictureComponent(string pictureUrl)
        {
            PictureURL = pictureUrl;
        }

        public string PictureURL { get; private set; }

        /// <summary>
        /// Null until the picture has been downloaded and set.
        /// </summary>
        public Texture2D ProfileImage { get; set; }

        public bool IsPictureLoaded()
        {
            return ProfileImage != null;
        }
    }
}
