/*
 * Turns a device id into a Base64 string using PBKDF2 (Rfc2898DeriveBytes, which uses SHA-1 with
 * this constructor). A fresh random Base64 string is the PBKDF2 password and the device id bytes
 * are the salt, so each call returns a different 32-character value even for the same device id.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Secure.Auth.Suite.Mobile.Utils;

namespace Secure.Auth.Suite.Mobile.Utils
{
    /// <summary>
    /// Salted password hashing with PBKDF2-SHA1.
    /// </summary>
    public static class PasswordHash
    {
        /**
         * <summary>
         * Generates a pasword
         * </summary>
         * 
         * <param name="deviceId">created by getDeviceId()</param>
         * 
         * <return>password as string</return>
         */
        public static string CreateHash(string deviceId)
        {
            // A null deviceId throws here, and any non-ASCII character becomes '?'.
            // Rfc2898DeriveBytes rejects a salt shorter than 8 bytes, so deviceId needs at least 8
            // characters.
            var devID = Encoding.ASCII.GetBytes(deviceId);
            var salt = new byte[Config.PWD_BYTE_SIZE]; // generate the salt directly
            var rng = new RNGCryptoServiceProvider();
            rng.GetBytes(salt);
            var rsalt = Convert.ToBase64String(salt);
            // The sizes come from Config: 24 random bytes become a 32-character password, and 24
            // output bytes are produced after 1000 iterations.
            var hash = PasswordHash.PBKDF2(rsalt, devID, Config.PBKDF2_ITERATIONS, Config.HASH_BYTE_SIZE);

            return Convert.ToBase64String(hash);
        }

        #region IMPLEMENTATION
        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int outputBytes)
        {
            var pbkdf2 = new Rfc2898DeriveBytes(password, salt);
            pbkdf2.IterationCount = iterations;
            return pbkdf2.GetBytes(outputBytes);
        }
        #endregion // IMPLEMENTATION
    }
}
