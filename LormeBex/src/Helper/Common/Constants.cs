using System.Collections.Generic;
using System.Linq;
using LormeBex.Helper.Enum;
using Torlalor.PowerCommand.MobileClient.Models;

namespace LormeBex.Helper.Common
{
    /// <summary>
    /// App-wide values: version, token file names, web addresses and the language tables.
    /// </summary>
    public static class Constants
    {
        public static string COLALogoutURL;

        public const string AppVersion = "1.0";

        public const string AccessTokenPath = "accesstoken.dat";
        public const string RefreshTokenPath = "refreshtoken.dat";

        /// <summary>
        /// Wraps the terms and privacy HTML that the cloud sends.
        /// </summary>
        public const string header = "<html><head><meta name=\"viewport\" content=\"width=device-width\"></head><body>";
        public const string footer = "</body></html>";

        public const string DevWebUrl = "https://portal-dev.cloudservice.example";
        public const string QaWebUrl = "https://portal-qa.cloudservice.example";
        public const string ProdWebUrl = "https://portal.cloudservice.example";

        public const string ItunesDownloadLink = "https://apps.store.example/lormebex";
        public const string GooglePlayDownloadLink = "https://play.store.example/lormebex";

        /// <summary>
        /// Culture codes of the language list (LanguageSettings.SelectedIndex 0 to 3: English,
        /// Spanish, French, Portuguese).
        /// </summary>
        public static readonly string[] LanguageListArray = { "en", "es", "fr", "pt-BR" };

        /// <summary>
        /// (int)LanguagePreferenceType of each entry of the language list.
        /// </summary>
        public static readonly int[] LangugaeArrayConvereter = { (int)LanguagePreferenceType.English, (int)LanguagePreferenceType.Spanish, (int)LanguagePreferenceType.French, (int)LanguagePreferenceType.Portuguese };

        /// <summary>
        /// Analytics action of each entry of the language list.
        /// </summary>
        public static readonly EventActions[] GALanguageNameTags = { EventActions.English, EventActions.Spanish, EventActions.French, EventActions.Portuguese };

        /// <summary>
        /// Culture code of each profile language, indexed by (int)LanguagePreferenceType.
        /// </summary>
        public static readonly string[] ProfileListArray = { "en", "pt-BR", "es", "zh-Hans", "fr", "bg",
            "hr", "cs", "da", "nl", "et", "fi",
            "de", "el", "hu", "ga", "it", "lv", "lt",
            "mt", "pl", "pt-PT", "ro", "sk", "sl", "es-ES",
            "sv", "tr" };

        public static readonly Dictionary<string, LanguagePreferenceType> LanguageDictionary =
            ProfileListArray.Select((code, i) => new { code, i }).ToDictionary(x => x.code, x => (LanguagePreferenceType)x.i);
    }
}
