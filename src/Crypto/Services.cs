using System.Security.Cryptography;

namespace Crypto
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    internal class Services
    {
    }
}
