/*
 * Checks that the stored "GUID" value is a Base64 RSA signature over the SHA-256 hash of the ASCII
 * bytes of PrerequisitesCheck.Generate(). The public key is the same one PrimitiveDraw uses. On
 * failure, a Warning dialog is shown.
 */
using BelroVio;
using System;
using System.Management;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

using ICSharpCode.SharpZipLib.Zip;

namespace BelroVio
{
    public class PerformanceGuage
    {
        public static void ValidateGUID()
        {
            RSACryptoServiceProvider cryptoProvider = new RSACryptoServiceProvider();
            string signedHash = GameStateManager.LoadData("GUID");
            SHA256Managed sha = new SHA256Managed();

            // Nothing here catches exceptions, so a stored value that is missing or not Base64
            // makes this call throw to the caller.
            byte[] signedHashBytes = Convert.FromBase64String(signedHash);
            cryptoProvider.FromXmlString("<RSAKeyValue><Modulus>6EHvaof5FBb9uSvgx7ZN8Kxd5f5szIGlss30OI9aBqvexBf4Wz3ZU4C/c55APvOQjI4jkscZsfdqhZUzkMEHNlRYP2n+35WFbyCgQi3otJTgzJl21rb6oq0TO6+DEmoyJ+p3BKsozNys0eBiO7ouqzRv376WV8JuCQsCrrx5fAErmwWtIgpGOnmqltgZ1yVe+Rr1Gx6Hfi1yPgablxymxQQ1muoj1oid5iuA7Lc888jusM5/DBvchHQgVthQ2xnEgB3CNSXGqlI319qJXc+Tvme7eiKtYXFjBMyzbFJBHryMYzj/laQ/F5SlX7V0C3bkjgVKLKwOXp/m7S5U08woew==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
            cryptoProvider.KeySize = 2048;

            bool res = cryptoProvider.VerifyHash(sha.ComputeHash(Converters.StrToByteArray(PrerequisitesCheck.Generate())), CryptoConfig.MapNameToOID("SHA256"), signedHashBytes);

            if (res == false)
            {
                Warning wf = new Warning();
                // ShowDialog blocks until the warning closes, and then the method returns
                // normally.
                wf.ShowDialog();
            }
        }
    }
}
