/*
 * Signs Method requests with the configured key. The values are turned to text and joined with no
 * separator, and a null adds nothing, so sector 5 and id 42 give "542". The key is appended, the
 * hash is written as lowercase hex, and that hex text is Base64-encoded as UTF-8.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Clients.Method.Models;

namespace Clients.Method.Extensions
{
    public static class SignatureExtensions
    {
        /// <summary>
        /// Подпись запроса: Base64 от шестнадцатеричного MD5 (или SHA-256) значений по порядку и ключа
        /// </summary>
        public static string GetSignature(this MethodConfig config, params object[] values)
        {
            using (HashAlgorithm algorithm = config.UseSHA256 ? SHA256.Create() : (HashAlgorithm)MD5.Create())
            {
                var hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(values) + config.Key));
                var hex = string.Concat(hash.Select(b => b.ToString("x2")));
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(hex));
            }
        }
    }
}
