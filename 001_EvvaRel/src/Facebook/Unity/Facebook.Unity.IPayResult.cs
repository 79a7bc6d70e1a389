/*
 * Extends the common result with a numeric error code for payments.
 */
namespace Facebook.Unity
{
    public interface IPayResult : IResult
    {        
        long ErrorCode
        {
            get;
        }
    }
}
