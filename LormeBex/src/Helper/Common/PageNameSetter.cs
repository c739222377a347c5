/*
 * Builds a shared map from navigation page values to localized menu titles, read from the app's
 * resources in the user's preferred language, and looks up pages in both directions. The
 * constructor fills the map, so an instance must exist before the static lookups work, and each
 * new instance replaces the map. The page key for a page is found by using the page's integer
 * value as an index into the key array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;

namespace LormeBex.Helper.Common
{
    public class PageNameSetter
    {
        
        public PageNameSetter()
        {
            SetNavPageDictionary();
        }
        /// <summary>
        /// Static and shared by all instances. It stays null until the first instance is
        /// constructed.
        /// </summary>
        public static Dictionary<NavigationPageEnum, string> NavPageLocalizedDictionnary;

        /// <summary>
        /// The key at index (int)page belongs to that page, so this order must follow the enum's
        /// numeric values.
        /// </summary>
        private string[] pageKeyArray = { "Menu_SiteStatus",
                                      "Menu_AllSites",
                                      "Menu_ContactTorlalor",
                                      "Menu_Settings",
                                      "Menu_SignOff"};

        public void SetNavPageDictionary()
        {
            // A fresh dictionary is created on each call, because Add throws on keys that are
            // already present.
            NavPageLocalizedDictionnary = new Dictionary<NavigationPageEnum, string>();
            NavPageLocalizedDictionnary.Add(NavigationPageEnum.SiteStatus, GetPageLocalValue(NavigationPageEnum.SiteStatus));
            NavPageLocalizedDictionnary.Add(NavigationPageEnum.AllSites, GetPageLocalValue(NavigationPageEnum.AllSites));
            NavPageLocalizedDictionnary.Add(NavigationPageEnum.ContactTorlalor, GetPageLocalValue(NavigationPageEnum.ContactTorlalor));
            NavPageLocalizedDictionnary.Add(NavigationPageEnum.Settings, GetPageLocalValue(NavigationPageEnum.Settings));
            NavPageLocalizedDictionnary.Add(NavigationPageEnum.SignOff, GetPageLocalValue(NavigationPageEnum.SignOff));
        }

        private string GetPageLocalValue(NavigationPageEnum page)
        {
            // The culture is rebuilt on every call, so titles follow the current
            // App.LanguagePreference.
            var currCulture = new CultureInfo(App.LanguagePreference);
            return AppData.ResourceManager.GetString(pageKeyArray[(int)page], currCulture);
        }

        public static NavigationPageEnum GetNavPageEnum(string page)
        {
            try
            {
                // Reverse lookup by title. If no title matches, FirstOrDefault returns the enum's
                // default value. If the map was never built, the exception is caught and AllSites
                // is returned.
                return NavPageLocalizedDictionnary.Where(kvp => kvp.Value == page)
                                          .Select(kvp => kvp.Key)
                                          .FirstOrDefault();
            }
            catch (Exception)
            {
                return NavigationPageEnum.AllSites;
            }
        }

        public static string GetNavPageName(NavigationPageEnum PageEnum)
        {
            try
            {
                // An absent key throws, and the SiteStatus title is used instead.
                return NavPageLocalizedDictionnary[PageEnum];
            }
            catch (Exception)
            {
                return NavPageLocalizedDictionnary[NavigationPageEnum.SiteStatus];
            }
        }
    }
}
