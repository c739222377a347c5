/*
 * Gathers the IDs of every site the signed-in user has by flattening each fetched group's site
 * list. It stores the fetched groups in App.UserSites as a side effect. It returns an empty array
 * when no user is signed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LormeBex.Helper.Common
{
    public class PushNotificationHelper
    {
        public static async Task<Guid[]> FilterSites()
        {
            var siteIDs = new List<Guid>();
            if (App.User == null)
            {
                return new Guid[] { };
            }
            try
            {
                var sites = await App.User.Sites.GetAllAsync();
                App.UserSites = sites;
                if (sites != null)
                {
                    siteIDs = sites.SelectMany(o => o.Sites).Select(f => f.Id).ToList();
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed. A failed fetch therefore yields an empty array and
            // leaves App.UserSites as it was.
            return siteIDs.ToArray();
        }

    }
}
