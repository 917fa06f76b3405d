// Stand-in for the sign-in service (Assemble.AssembleCredentials), which no registry serves: no
// real authentication; a site signs in when its site file exists.
using System;
using System.IO;
using System.Threading.Tasks;
using Assemble.Api;
using Assemble.Api.Auth;

namespace Assemble
{
    public static class AssembleCredentials
    {
        public static Task<string> GetAuthority(string site)
        {
            return Task.FromResult(site.TrimEnd('/') + "/signin");
        }

        /// <summary>
        /// The credential carries the given user, else the site's user, and no e-mail for a site
        /// without a file. It expires an hour ahead.
        /// </summary>
        public static Task<UserCredential> Authorize(string authority, string clientId, string site, string user, bool autoLogin)
        {
            var uri = new Uri(site);
            string email = null;
            if (File.Exists(Site.FileName(uri.Host)))
            {
                email = string.IsNullOrEmpty(user) ? Site.Load(uri.Host).User : user;
            }
            return Task.FromResult(new UserCredential() { Email = email, SiteUri = uri, ExpirationDateUtc = DateTime.UtcNow.AddHours(1) });
        }

        public static Task<bool> LogoutAsync(string authority, string clientId, string site, string user)
        {
            return Task.FromResult(true);
        }
    }
}
