/*
 * Builds a machine fingerprint from WMI hardware properties and checks a stored base64 RSA
 * signature against it. Generate queries the processor, baseboard, disk drive, physical media and
 * BIOS classes and reads only the first instance of each. It joins their property strings, hashes
 * set slices of them with SHA-256 and concatenates the base64 results. ValidateGUID loads the
 * signature that SaveGUIDSignature stored under the "GUID" key and recomputes Generate. It then
 * verifies the signature against the SHA-256 hash of that string with an embedded public key. Any
 * change to the queried properties, their order or the slices changes the fingerprint, so existing
 * signatures stop verifying.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace BelroVio
{
    public class PrerequisitesCheck
    {
        /// <summary>
        /// Collects the hardware strings and returns four concatenated base64 SHA-256 digests. Each
        /// digest is 44 characters, so a result is 176 characters.
        /// </summary>
        public static String Generate()
        {
            try
            {
                string cpuInfo = "";
                string BIOInfo = "";
                string MOBOInfo = "";
                string HDDInfo = "";

                // One searcher is reused with a new Query for each WMI class, and each loop runs
                // over the current class's results.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Processor");
                foreach (ManagementObject searchObj in searcher.Get())
                {
                    // An instance with no properties aborts the whole fingerprint. The catch below
                    // shows the message and returns null.
                    if (searchObj.Properties.Count <= 0)
                    {
                        throw new System.Exception("Unable to get Fingerprint");
                    }
                    if (searchObj["UniqueID"] != null)
                        cpuInfo += searchObj["UniqueID"].ToString();
                    if (searchObj["ProcessorID"] != null)
                        cpuInfo += searchObj["ProcessorID"].ToString();
                    if (searchObj["Name"] != null)
                        cpuInfo += searchObj["Name"].ToString();
                    if (searchObj["Manufacturer"] != null)
                        cpuInfo += searchObj["Manufacturer"].ToString();
                    // The break keeps only the first instance, so on machines with several CPUs or
                    // disks the first one WMI returns defines the fingerprint.
                    break;
                }


                // BIOInfo gathers Win32_BaseBoard properties, and MOBOInfo below gathers
                // Win32_BIOS properties.
                searcher.Query = new ObjectQuery("select * from Win32_BaseBoard");
                foreach (ManagementObject searchObj in searcher.Get())
                {
                    if (searchObj.Properties.Count <= 0)
                    {
                        throw new System.Exception("Unable to get Fingerprint");
                    }
                    if (searchObj["Model"] != null)
                        BIOInfo += searchObj["Model"].ToString();
                    if (searchObj["Manufacturer"] != null)
                        BIOInfo += searchObj["Manufacturer"].ToString();
                    if (searchObj["Name"] != null)
                        BIOInfo += searchObj["Name"].ToString();
                    if (searchObj["SerialNumber"] != null)
                        BIOInfo += searchObj["SerialNumber"].ToString();
                    break;
                }

                searcher.Query = new ObjectQuery("select * from Win32_DiskDrive");
                foreach (ManagementObject searchObj in searcher.Get())
                {
                    if (searchObj.Properties.Count <= 0)
                    {
                        throw new System.Exception("Unable to get Fingerprint");
                    }
                    if (searchObj["Model"] != null)
                        HDDInfo += searchObj["Model"].ToString();
                    if (searchObj["Manufacturer"] != null)
                        HDDInfo += searchObj["Manufacturer"].ToString();
                    if (searchObj["Signature"] != null)
                        HDDInfo += searchObj["Signature"].ToString();
                    break;
                }
                // The physical media serial is added to HDDInfo after the disk drive's model,
                // manufacturer and signature.
                searcher.Query = new ObjectQuery("select * from Win32_PhysicalMedia");
                foreach (ManagementObject searchObj in searcher.Get())
                {
                    if (searchObj.Properties.Count <= 0)
                    {
                        throw new System.Exception("Unable to get Fingerprint");
                    }
                    if (searchObj["SerialNumber"] != null)
                        HDDInfo += searchObj["SerialNumber"].ToString();
                    break;
                }

                searcher.Query = new ObjectQuery("select * from Win32_BIOS");
                foreach (ManagementObject searchObj in searcher.Get())
                {
                    if (searchObj.Properties.Count <= 0)
                    {
                        throw new System.Exception("Unable to get Fingerprint");
                    }
                    if (searchObj["SMBIOSBIOSVersion"] != null)
                        MOBOInfo += searchObj["SMBIOSBIOSVersion"].ToString();
                    if (searchObj["SerialNumber"] != null)
                        MOBOInfo += searchObj["SerialNumber"].ToString();
                    if (searchObj["IdentificationCode"] != null)
                        MOBOInfo += searchObj["IdentificationCode"].ToString();
                    break;
                }
                string sProcessID = "";
                SHA256Managed m = new SHA256Managed();

                // The first half of cpuInfo is hashed. For a length of 41, Substring(0, 20) takes
                // characters 0 to 19.
                sProcessID += Convert.ToBase64String(m.ComputeHash(Converters.StrToByteArray(cpuInfo.Substring(0, (cpuInfo.Length / 2)))));
                // The second half of HDDInfo is taken with start and length both Length / 2. For a
                // length of 41 that is Substring(20, 20), so an odd length drops the last
                // character.
                sProcessID += Convert.ToBase64String(m.ComputeHash(Converters.StrToByteArray(HDDInfo.Substring(HDDInfo.Length / 2, HDDInfo.Length / 2))));
                // The middle third of MOBOInfo is hashed. For a length of 30, Substring(10, 10)
                // takes characters 10 to 19.
                sProcessID += Convert.ToBase64String(m.ComputeHash(Converters.StrToByteArray(MOBOInfo.Substring(MOBOInfo.Length / 3, MOBOInfo.Length / 3))));
                sProcessID += Convert.ToBase64String(m.ComputeHash(Converters.StrToByteArray(BIOInfo.Substring(0, (BIOInfo.Length / 2)))));

                return sProcessID;
            }
            catch (Exception ex)
            {
                // WMI and hashing failures all come here. The user sees the message, the
                // application is asked to exit, and the caller still receives null.
                MessageBox.Show(ex.Message);
                Application.Exit();
                return null;
            }
        }

        //Saves the GUID signature
        public static void SaveGUIDSignature(string guid)
        {
            // The signature is stored under the "GUID" key, which LoadGUIDSignature reads back, so
            // the two key strings must stay identical.
            GameStateManager.SaveData(guid, "GUID");
        }

        //Loads the GUID Signature
        public static String LoadGUIDSignature()
        {
            return GameStateManager.LoadData("GUID");
        }

        //If GUID signature is okay
        public static bool ValidateGUID()
        {
            string signature = LoadGUIDSignature();
            // FromBase64String throws FormatException on a malformed value and
            // ArgumentNullException on null. Neither is caught here.
            byte[] signatureBytes = Convert.FromBase64String(signature);
            RSACryptoServiceProvider RSACrypto = new RSACryptoServiceProvider();
            SHA256Managed m = new SHA256Managed();
            // The XML holds only a modulus and exponent, so this provider can verify signatures
            // but not create them.
            RSACrypto.FromXmlString("<RSAKeyValue><Modulus>6EHvaof5FBb9uSvgx7ZN8Kxd5f5szIGlss30OI9aBqvexBf4Wz3ZU4C/c55APvOQjI4jkscZsfdqhZUzkMEHNlRYP2n+35WFbyCgQi3otJTgzJl21rb6oq0TO6+DEmoyJ+p3BKsozNys0eBiO7ouqzRv376WV8JuCQsCrrx5fAErmwWtIgpGOnmqltgZ1yVe+Rr1Gx6Hfi1yPgablxymxQQ1muoj1oid5iuA7Lc888jusM5/DBvchHQgVthQ2xnEgB3CNSXGqlI319qJXc+Tvme7eiKtYXFjBMyzbFJBHryMYzj/laQ/F5SlX7V0C3bkjgVKLKwOXp/m7S5U08woew==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
            RSACrypto.KeySize = 2048;
            // The fingerprint is hashed with SHA-256 and checked with PKCS#1 v1.5 padding. A
            // signature made by the holder of the private key over the same Generate string,
            // encoded the same way by Converters.StrToByteArray, is needed for this to return
            // true.
            bool valid = RSACrypto.VerifyHash(m.ComputeHash(Converters.StrToByteArray(Generate())), CryptoConfig.MapNameToOID("SHA256"), signatureBytes);
            return valid;
        }
    }
}
