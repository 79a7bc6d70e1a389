/*
 * Carries one flag saying whether any accounts are associated.
 */
namespace DorveRo.Network.Models
{
    public class CredentialsPreviewBase
    {
        public CredentialsPreviewBase() { }

        public bool AnyAccountsAssociated { get; set; }
    }
}
