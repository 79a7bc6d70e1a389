/*
 * Preview of credentials, holding whether more accounts can be linked, plus balance and level
 * snapshots for anonymous and Facebook-linked progress.
 */
namespace DorveRo.Network.Models
{
  public class CredentialsPreview : CredentialsPreviewBase
  {
    public bool CanAssociateAdditionalAccounts { get; set; }
    public Progress AnonymousProgress { get; set; }
    public Progress FacebookProgress { get; set; }

    public class Progress
    {
      public Balances Balances { get; set; }
      public int Level { get; set; }
    }
  }
}
