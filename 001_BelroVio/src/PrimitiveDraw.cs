/*
 * Validates the stored "ProductKey", expected as "<hardware number>:<Base64 signature>". The text
 * before the first colon is hashed with SHA-256 over its ASCII bytes, and the hash is checked
 * against the signature with an embedded RSA public key. An empty key or any exception gives
 * false. Hash is a separate helper that returns the Base64 SHA-256 of UTF-8 text.
 */
using BelroVio;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace BelroVio
{
    class PrimitiveDraw
    {

        public static bool ValidateSerial()
        {
            // Malformed keys throw rather than return. A missing colon makes IndexOf return -1,
            // which Substring rejects, and bad Base64 makes FromBase64String throw. The catch
            // turns both into false.
            try
            {

                string serial = GameStateManager.LoadData("ProductKey");
                if (!string.IsNullOrEmpty(serial))
                {

                    SHA256Managed sha = new SHA256Managed();
                    // For "ABC:xyz=", hardwarenumber is "ABC" and the Remove below drops four
                    // characters, leaving "xyz=". Later colons stay in the signature part and make
                    // its Base64 decoding fail.
                    string hardwarenumber = serial.Substring(0, serial.IndexOf(':'));
                    // ASCII encoding turns non-ASCII characters into '?', so this hash can differ
                    // from the UTF-8 hash produced by Hash.
                    byte[] hardwarehash = sha.ComputeHash(Converters.StrToByteArray(hardwarenumber));
                    string signedhash = serial.Remove(0, hardwarenumber.Length + 1);
                    byte[] signedhashfinal = Convert.FromBase64String(signedhash);
                    RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider();
                    RSAalg.FromXmlString("<RSAKeyValue><Modulus>6EHvaof5FBb9uSvgx7ZN8Kxd5f5szIGlss30OI9aBqvexBf4Wz3ZU4C/c55APvOQjI4jkscZsfdqhZUzkMEHNlRYP2n+35WFbyCgQi3otJTgzJl21rb6oq0TO6+DEmoyJ+p3BKsozNys0eBiO7ouqzRv376WV8JuCQsCrrx5fAErmwWtIgpGOnmqltgZ1yVe+Rr1Gx6Hfi1yPgablxymxQQ1muoj1oid5iuA7Lc888jusM5/DBvchHQgVthQ2xnEgB3CNSXGqlI319qJXc+Tvme7eiKtYXFjBMyzbFJBHryMYzj/laQ/F5SlX7V0C3bkjgVKLKwOXp/m7S5U08woew==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                    RSAalg.KeySize = 2048;
                    // Returns true only when the signature matches this exact hash under the
                    // imported public key.
                    bool res = RSAalg.VerifyHash(hardwarehash, CryptoConfig.MapNameToOID("SHA256"), signedhashfinal);
                    return res;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Copies the UTF-8 bytes into a same-sized array, hashes them with SHA-256, copies the
        /// 32-byte digest, and Base64-encodes it.
        /// </summary>
        static string Hash(String plainText)
        {


            byte[] plainTextBytes;
            plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text.
            byte[] plainTextWithSaltBytes;
            plainTextWithSaltBytes = new byte[plainTextBytes.Length]; //if we want to use salt, we add it here

            // Copy plain text bytes into resulting array.
            int i;
            for (i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];

            HashAlgorithm hash = new SHA256Managed();

            // Compute hash value of our plain text.
            byte[] hashBytes;
            hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash bytes.
            byte[] hashWithSaltBytes;
            hashWithSaltBytes = new byte[hashBytes.Length];

            // Copy hash bytes into resulting array.
            for (i = 0; i < hashBytes.Length; i++)
                hashWithSaltBytes[i] = hashBytes[i];
            

            // Convert result into a base64-encoded string.
            string hashValue;
            // 32 digest bytes always encode to 44 Base64 characters ending in one '='.
            hashValue = Convert.ToBase64String(hashWithSaltBytes);

            // Return the result.
            return hashValue;
        }
    }
}
