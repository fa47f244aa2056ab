/*
 * Checks the licence path end to end. The hardware fingerprint must be four fixed-size hashes that
 * stay the same between calls. A stored GUID signature and a product key that carry a well-formed
 * but wrong signature must both be refused. The character and byte conversions must round trip.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelroVio.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// 256 bytes of 7 make valid Base64, 344 characters long, so the signature decodes but the
        /// check refuses it.
        /// </summary>
        private static readonly string WrongSignature = Convert.ToBase64String(Enumerable.Repeat((byte)7, 256).ToArray());

        [Fact]
        public void FingerprintIsFourHashesAndStable()
        {
            string fingerprint = PrerequisitesCheck.Generate();
            // Each 32-byte hash takes 44 Base64 characters (ceil(32 / 3) * 4), so four of them
            // make 176.
            Assert.Equal(176, fingerprint.Length);
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(32, Convert.FromBase64String(fingerprint.Substring(i * 44, 44)).Length));
            Assert.Equal(fingerprint, PrerequisitesCheck.Generate());
        }

        [Fact]
        public void WrongGuidSignatureFailsAndShowsWarning()
        {
            PrerequisitesCheck.SaveGUIDSignature(WrongSignature);
            // Save then load gives back the same string, so the refusal that follows comes from
            // the check, not from storage.
            Assert.Equal(WrongSignature, PrerequisitesCheck.LoadGUIDSignature());
            Assert.False(PrerequisitesCheck.ValidateGUID());

            bool warningShown = false;
            // A Windows Forms timer ticks only while messages are pumped on this thread. This
            // check therefore relies on ValidateGUID running a message loop, as a modal dialog
            // does, while the Warning is open.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    Warning warning = Application.OpenForms.OfType<Warning>().FirstOrDefault();
                    if (warning != null)
                    {
                        warningShown = true;
                        warning.Close();
                    }
                };
                timer.Start();
                PerformanceGuage.ValidateGUID();
            }
            Assert.True(warningShown);
        }

        [Fact]
        public void ProductKeyWithoutAValidSignatureIsRefused()
        {
            // Both forms of the key are refused: with a colon and a wrong signature, and with no
            // signature at all.
            GameStateManager.SaveData("HARDWARE-1:" + WrongSignature, "ProductKey");
            Assert.False(PrimitiveDraw.ValidateSerial());
            GameStateManager.SaveData("HARDWARE-1", "ProductKey");
            Assert.False(PrimitiveDraw.ValidateSerial());
        }

        [Fact]
        public void TestCharShiftsBackThroughTheAlphabet()
        {
            Assert.True(Converters.TestChar('C', "xx5", 2, 5));
            // The only change from the line above is 'C' in place of '5', and the result flips.
            // Under a shift of 5 a character does not match itself, and under a shift of 0 '1' is
            // not matched by '1'.
            Assert.False(Converters.TestChar('C', "xxC", 2, 5));
            Assert.True(Converters.TestChar('7', "A", 0, -1));
            Assert.False(Converters.TestChar('1', "1", 0, 0));
        }

        [Fact]
        public void ConversionsRoundTrip()
        {
            Assert.Equal("KEY", Converters.ByteArrayToStr(Converters.StrToByteArray("KEY")));
            Assert.Equal(-4096, Converters.ByteArrayToInt(Converters.IntToByteArray(-4096)));
            Assert.Equal(200, Converters.IntToByte(200));
            // 200 fits but 256 throws OverflowException, so 255 is the highest value a byte
            // accepts here.
            Assert.Throws<OverflowException>(() => Converters.IntToByte(256));
        }
    }
}
