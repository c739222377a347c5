/*
 * Each method reads one key from one resource set, building the culture from
 * App.LanguagePreference on every call, so a changed language takes effect on the next lookup.
 * ResourceManager falls back to parent cultures, for example from "pt-BR" to "pt" and then to the
 * neutral resources, and gives null for a key found nowhere.
 */
using System.Globalization;
using LormeBex.Helper.ResourceData;

namespace LormeBex.Helper.Common
{
    /// <summary>
    /// Looks up a text of the resource files in the user's language (App.LanguagePreference).
    /// </summary>
    public static class GetResourceData
    {
        public static string GetResourceValueFromAppData(string key) => AppData.ResourceManager.GetString(key, new CultureInfo(App.LanguagePreference));

        public static string GetResourceValueFromAssetsData(string key) => AssetsData.ResourceManager.GetString(key, new CultureInfo(App.LanguagePreference));

        public static string GetResourceValueFromGenSetData(string key) => GenSetData.ResourceManager.GetString(key, new CultureInfo(App.LanguagePreference));

        public static string GetResourceValueFromTransferSwitchData(string key) => TransferSwitchData.ResourceManager.GetString(key, new CultureInfo(App.LanguagePreference));

        public static string GetResourceValueFromSensorData(string key) => SensorData.ResourceManager.GetString(key, new CultureInfo(App.LanguagePreference));
    }
}
