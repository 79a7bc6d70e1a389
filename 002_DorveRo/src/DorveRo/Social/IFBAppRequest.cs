/*
 * Read-only view of a Facebook app request: its id, message, sender and recipient ids and names,
 * time and attached request data.
 */
using System;

namespace DorveRo.Social
{
    /// <summary>
    /// Facebook App Request 8.0
    /// </summary>
    interface IFBAppRequest 
    {
        string RequestId { get; }
        string Message { get; }
        long FromId { get; }
        string FromName { get; }
        long ToId { get; }
        string ToName { get; }
        DateTime RequestDateTime { get; }
        FBRequestData RequestData { get; }
    }
}
