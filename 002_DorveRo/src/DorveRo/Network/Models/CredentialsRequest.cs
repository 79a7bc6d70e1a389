/*
 * Groups an access token, an email address, a password and a migration strategy in one object with
 * settable properties.
 */
namespace DorveRo.Network.Models
{
    public class CredentialsRequest
    {
        public CredentialsRequest() { }

        public string FacebookAccessToken { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }

        public MigrationStrategy_ MigrationStrategy { get; set; }

        /// <summary>
        /// The trailing underscore lets the property above keep the name MigrationStrategy, because
        /// C# rejects a nested type and a member with the same name; an unset property holds
        /// MigrateNone (zero), not Default.
        /// </summary>
        public enum MigrationStrategy_
        {
            MigrateNone,
            MigrateAll,
            MigrateOnlyLoyalty,
            Default,
            Destructive
        }
    }

}
