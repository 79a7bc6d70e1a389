/*
 * Extends the common result with the ID of the published post.
 */
namespace Facebook.Unity
{
    public interface IShareResult : IResult
    {
        string PostId
        {
            get;
        }
    }
}
