using System;
using System.Security.Cryptography;
using System.Text;

namespace Crypto
{
    /// <summary>
    /// Keeps text encrypted for the current user: Unicode bytes, protected in the CurrentUser
    /// scope, as Base64 text.
    /// </summary>
    internal class Services
    {
        public static string EncryptString(string clearText)
        {
            if (clearText == null)
            {
                return null;
            }
            byte[] data = ProtectedData.Protect(Encoding.Unicode.GetBytes(clearText), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Gives null for null and for text that cannot be decrypted.
        /// </summary>
        public static string DecryptString(string encryptedText)
        {
            if (encryptedText == null)
            {
                return null;
            }
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.CurrentUser);
                return Encoding.Unicode.GetString(data);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
