using Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory;

namespace LormeBex.Helper.DependencyInterface
{
    /// <summary>
    /// Сервис для работы с хранилищем токенов из App
    /// </summary>
    public interface ISecureStorage
    {
        /// <summary>
        /// Key-value byte storage for authentication tokens. Serialize converts a token result to
        /// bytes for Store.
        /// </summary>
        bool Contains(string key);
        void Delete(string key);
        byte[] Retrieve(string key);
        void Store(string key, byte[] dataBytes);
        byte[] Serialize(AuthenticationResult credentials);
    }
}
