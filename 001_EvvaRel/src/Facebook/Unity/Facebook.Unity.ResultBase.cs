/*
 * Declares the contract that every result interface in this document extends: error text, a parsed
 * dictionary, the raw response and a cancellation flag.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error
        {
            get;
        }

        IDictionary<string, object> ResultDictionary
        {
            get;
        }

        string RawResult
        {
            get;
        }

        bool Cancelled
        {
            get;
        }
    }
}
