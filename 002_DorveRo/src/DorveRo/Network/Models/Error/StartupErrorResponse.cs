/*
 * Adds one flag, ShouldCreateNewAccount, to the message and flags inherited from ErrorResponse.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Error
{
    public class StartupErrorResponse : ErrorResponse
    {
        public StartupErrorResponse() { }

        public bool ShouldCreateNewAccount { get; set; }
    }
}
