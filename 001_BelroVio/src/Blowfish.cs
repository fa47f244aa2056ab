/*
 * Encrypts or decrypts a whole buffer in one call. Both public methods build a fresh transform
 * through CreateTransform and run it with TransformFinalBlock. A decrypt gives the plaintext back
 * only when the passphrase, salt, hash name, iteration count, IV and key size all match the ones
 * used to encrypt.
 */
using System.Security.Cryptography;

namespace BelroVio
{
    /// <summary>
    /// The settings cipher: a key derived by PasswordDeriveBytes and Rijndael in CBC mode with the
    /// caller's 16-byte IV, as GraphicLoader's symmetrical cipher runs.
    /// </summary>
    public static class Blowfish
    {
        public static byte[] Encrypt(byte[] data, byte[] passphrase, byte[] salt, string hashAlgorithm, int passwordIterations, byte[] iv, int keySize)
        {
            return CreateTransform(true, passphrase, salt, hashAlgorithm, passwordIterations, iv, keySize).TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] Decrypt(byte[] data, byte[] passphrase, byte[] salt, string hashAlgorithm, int passwordIterations, byte[] iv, int keySize)
        {
            return CreateTransform(false, passphrase, salt, hashAlgorithm, passwordIterations, iv, keySize).TransformFinalBlock(data, 0, data.Length);
        }

        private static ICryptoTransform CreateTransform(bool encrypt, byte[] passphrase, byte[] salt, string hashAlgorithm, int passwordIterations, byte[] iv, int keySize)
        {
            // keySize is in bits: 256 gives GetBytes(32), a 32-byte key.
            byte[] key = new PasswordDeriveBytes(passphrase, salt, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
            // Padding stays at the default PKCS7, so encrypted output is rounded up to whole
            // 16-byte blocks and decryption strips the padding again.
            RijndaelManaged cipher = new RijndaelManaged { Mode = CipherMode.CBC };
            return encrypt ? cipher.CreateEncryptor(key, iv) : cipher.CreateDecryptor(key, iv);
        }
    }
}
