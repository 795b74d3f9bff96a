// Stand-in for the maker's TelvaVex library: AES decryption of the API keys the game server hands out.
// The other namespaces here are only imported by the callers.
using System;
using System.Security.Cryptography;
using System.Text;

namespace TelvaVex.Utils
{
    public static class AES
    {
        /// <summary>AES-CBC/PKCS7 decryption of base64 text to UTF-8 text; empty text gives "".</summary>
        public static string MyDecrypt(string cipherText, byte[] key, byte[] iv)
        {
            if (string.IsNullOrEmpty(cipherText)) return "";
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), iv));
            }
        }
    }
}

namespace TelvaVex.JsonObj { }
namespace TelvaVex.Const { }
namespace TelvaVex.Network { }
namespace SuperJsonOutput { }
namespace Envision.WebServer.Common.Consts { }
