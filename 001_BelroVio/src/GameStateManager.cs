/*
 * Stores strings in the registry under a fixed HKLM subkey as Base64 text of encrypted bytes, and
 * reads them back. SaveData converts text to bytes, encrypts it with the shared static parameters,
 * Base64-encodes the result and writes it as a value. LoadData reverses those steps with the same
 * parameters. LoadData returns an empty string for a missing value or any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Win32;

namespace BelroVio
{
    public class GameStateManager
    {
        /// <summary>
        /// Encrypt and Decrypt both receive these six settings, so changing any of them leaves
        /// values saved earlier unreadable.
        /// </summary>
        static private byte[] Passphrase = Converters.StrToByteArray("PASSPHRASE_PLACEHOLDER");
        static private byte[] IV = Converters.StrToByteArray("IV_PLACEHOLDER16");
        static private byte[] Salt = Converters.StrToByteArray("SALT_PLACEHOLDER");
        static private string HashAlgorythm = "SHA1";
        static private int PasswordIterations = 1;
        static private int KeySize = 256;


        public static void SaveData(string data, string keyName)
        {
            RegistryKey registryKey = Registry.LocalMachine;
            registryKey = registryKey.OpenSubKey("SOFTWARE\\Express Game Maker", true);
            // When the subkey is absent, it is created under SOFTWARE, which is opened writable
            // for that purpose.
            if (registryKey == null)
            {
                registryKey = Registry.LocalMachine;
                registryKey = registryKey.OpenSubKey("SOFTWARE", true);
                registryKey = registryKey.CreateSubKey("Express Game Maker");
            }

            byte[] dataBytes = Converters.StrToByteArray(data);
            byte[] encrypted = Blowfish.Encrypt(dataBytes, Passphrase, Salt, HashAlgorythm, PasswordIterations, IV, KeySize);
            // Base64 lets the binary ciphertext be stored as an ordinary string value.
            string stringData = System.Convert.ToBase64String(encrypted);
            registryKey.SetValue(keyName, stringData);
        }

        public static string LoadData(string keyName)
        {
            try
            {
                RegistryKey registryKey = Registry.LocalMachine;
                registryKey = registryKey.OpenSubKey("SOFTWARE\\Express Game Maker", false);
                if (registryKey == null)
                {
                    registryKey = Registry.LocalMachine;
                    registryKey = registryKey.OpenSubKey("SOFTWARE", true);
                    registryKey = registryKey.CreateSubKey("Express Game Maker");
                }
                // Checking the value names first turns an absent name into an empty result before
                // GetValue is reached.
                bool keyExists = registryKey.GetValueNames().Contains(keyName);
                if (keyExists == false)
                {
                    return "";
                }
                string serializedInstance = registryKey.GetValue(keyName).ToString();
                if (string.IsNullOrEmpty(serializedInstance))
                {
                    return "";
                }
                byte[] tData = System.Convert.FromBase64String(serializedInstance);
                byte[] normalData = Blowfish.Decrypt(tData, Passphrase, Salt, HashAlgorythm, PasswordIterations, IV, KeySize);
                string normalString = Converters.ByteArrayToStr(normalData);
                // Trailing null characters are removed one at a time, so "abc\0\0" becomes "abc"
                // before it reaches the caller.
                while (normalString.EndsWith("\0"))
                {
                    normalString = normalString.Remove(normalString.Length - 1, 1);
                }
                return normalString;
            }
            catch
            {
                // Bad Base64, a failed decryption or denied registry access all end here, so
                // callers cannot tell a failure from an absent value.
                return "";
            }
        }
    }
}
