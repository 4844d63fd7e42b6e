/*
 * Wraps Windows DPAPI (ProtectedData) to turn strings into Base64 cipher text and back. The salt
 * is passed as extra entropy, and the scope defaults to the current user. The string overloads
 * encode the text with the given encoding, which is Unicode by default. The private helpers call
 * Protect or Unprotect, log a CryptographicException and return null, and the public methods turn
 * that null into an empty string.
 */
using System;
using TelviTia.Shepherd.Logging;
using System.Text;
using System.Security.Cryptography;

namespace TelviTia.Security
{
    public abstract class DataProtection
    {
        public static string encryptString(string data, string salt, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            return encryptString(data, salt, Encoding.Unicode, scope);
        }

        /// <summary>
        /// The salt is encoded with the same encoding as the text, so decrypting needs the same
        /// salt, encoding and scope; any difference gives different entropy bytes and the result is
        /// empty.
        /// </summary>
        public static string encryptString(string clearText, string salt, Encoding encoding, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            string cipher = "";
            byte[] data = encoding.GetBytes(clearText);
            byte[] saltData = encoding.GetBytes(salt);
            byte[] cipherData = _encrypt(data, saltData, scope);
            if (cipherData != null)
            {
                cipher = Convert.ToBase64String(cipherData);
            }
            return cipher;
        }

        public static string decryptString(string data, string salt, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            return decryptString(data, salt, Encoding.Unicode, scope);
        }

        public static string decryptString(string cipher, string salt, Encoding encoding, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            string clearText = "";
            // Text that is not valid Base64 throws FormatException here, outside the try in
            // _decrypt, instead of giving an empty string.
            byte[] cipherData = Convert.FromBase64String(cipher);
            byte[] saltData = encoding.GetBytes(salt);
            byte[] data = _decrypt(cipherData, saltData, scope);
            if (data != null)
            {
                clearText = encoding.GetString(data);
            }
            return clearText;
        }

        static byte[] _encrypt(byte[] data, byte[] salt, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            try
            {
                // Exceptions of any other type pass through to the caller.
                return ProtectedData.Protect(data, salt, scope);
            }
            catch(CryptographicException ce)
            {
                Log.Error("Data could not be encrypted.");
                Log.Exception(ce);
                return null;
            }
        }

        static byte[] _decrypt(byte[] data, byte[] salt, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            try
            {
                return ProtectedData.Unprotect(data, salt, scope);
            }
            catch (CryptographicException ce)
            {
                Log.Error("Data could not be decrypted.");
                Log.Exception(ce);
                return null;
            }
        }
    }
}
