/*
 * Adds a callback ID to the common result, visible only inside the assembly.
 */
namespace Facebook.Unity
{
    interface IInternalResult : IResult
    {
        string CallbackId
        {
            get;
        }
    }
}
