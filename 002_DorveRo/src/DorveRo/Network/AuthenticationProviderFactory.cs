/*
 * Keeps one static list of authentication provider factories and hands out providers by asking
 * each factory in registration order. The first non-null result wins, and an empty list or
 * all-null answers yield null.
 */
using System.Collections.Generic;

namespace DorveRo.Network
{
    public static class AuthenticationProviderFactory
    {
        /// <summary>
        /// Duplicates are not filtered, so a factory registered twice is asked twice.
        /// </summary>
        private static IList<IAuthenticationProviderFactory> providers = new List<IAuthenticationProviderFactory>();

        public static void RegisterProvider(IAuthenticationProviderFactory provider)
        {
            providers.Add(provider);
        }

        public static IAuthenticationProvider GetRegisteredProvider()
        {
            foreach (var provider in providers)
            {
                var authProvider = provider.CreateRegistered();

                if (authProvider != null)
                {
                    return authProvider;
                }
            }

            return null;
        }

        public static IUserRegistrationProvider GetRegistrationProvider()
        {
            foreach (var provider in providers)
            {
                // Only factories that also implement IUserRegistrationProvider are asked; others
                // are skipped even if they could create one.
                var userProvider = provider as IUserRegistrationProvider;

                if (userProvider != null)
                {
                    var registrationProvider = provider.CreateRegistrationProvider();

                    if (registrationProvider != null)
                    {
                        return registrationProvider;
                    }
                }
            }

            return null;
        }
    }
}
