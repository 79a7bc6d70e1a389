/*
 * Base error shape: a message plus two flags, session acquired elsewhere and upgrade required;
 * StartupErrorResponse extends it.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Error
{
    public class ErrorResponse
    {
        public ErrorResponse() { }

        public string Message { get; set; }

        public bool SessionAcquiredElsewhere { get; set; }

        public bool UpgradeRequired { get; set; }
    }
}
