/*
 * Facebook user profile with fixed id, name and email, plus settable permissions, install flag and
 * picture.
 */
namespace DorveRo.Social
{
    public interface IFacebookUser
    {
        long UserId { get; }
        string Name { get; }
        string Email { get; }
        PermissionsComponent Permissions { get; set; }
        bool AppInstalled { get; set; }
        ProfilePictureComponent ProfilePicture { get; set; }
    }
}
