/*
 * Platform authentication contract. It covers setup, first-install and first-COLA-login markers,
 * the saved AuthType, cache and notification token storage, token encryption and decryption at a
 * path, device id, logout, version tracking and a generic login.
 */
using Torlalor.PowerCommand.MobileClient;
using LormeBex.Helper.Enum;
using System.Threading.Tasks;

namespace LormeBex.Helper.DependencyInterface
{
    public interface IAuthenticator
    {
        void InitPlatform();
        string CheckFirstTimeInstall();
        string CheckFirstTimeCOLALogin();
        void SaveFirstTimeCOLALogin();
        void SaveFirstTimeInstall();
        void SaveUserType(AuthType authType);
        AuthType GetSavedUserType();
        void ClearCache();
        void SaveNotificationToken(string token);
        string GetNotificationToken();
        void ClearNotificationToken();
        /// <summary>
        /// Both token methods take a key and a file path and return nothing.
        /// </summary>
        void DecriptToken(string tokenKey, string path);
        void EncryptToken(string tokenKey, string path);
        string GetDeviceID();
        object Logout(string logoutURL);
        object ForceLogout(string logoutURL);
        string CheckVersion();
        void SaveVersion();
        /// <summary>
        /// The new() constraint requires T to have a parameterless constructor.
        /// </summary>
        Task<T> LoginExperimental<T>(AuthType authType, APIEnvironmentSettings environmentSettings) where T : new();
    }
}
