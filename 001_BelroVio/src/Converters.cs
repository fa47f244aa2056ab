/*
 * ASCII conversions between strings, integers and byte arrays, plus a check of one serial
 * character against a character shifted back along a 32-symbol alphabet.
 */
using System.Text;

namespace BelroVio
{
    class Converters
    {
        private static string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// Finds result's index k in Alphabet, subtracts offset and wraps once, then compares
        /// serial[testPosition] with that symbol. For example, 'C' (k=2) with offset 3 gives -1,
        /// which wraps to 31, '7'. A result not in Alphabet returns false. Since only one wrap is
        /// applied, offset must stay within -32..32, and testPosition must index into serial.
        /// </summary>
        public static bool TestChar(char result, string serial, int testPosition, int offset)
        {

            for (int k = 0; k < Alphabet.Length; k++)//look for the char in the alphabet
            {
                if (Alphabet[k] == result)//if it is found, make position
                {
                    int newAlphabetPos = k - offset;
                    if (newAlphabetPos > Alphabet.Length - 1)
                    {
                        newAlphabetPos = newAlphabetPos - Alphabet.Length;
                    }
                    if (newAlphabetPos < 0)
                    {
                        newAlphabetPos = newAlphabetPos + Alphabet.Length;
                    }
                    char actualChar = serial[testPosition];
                    char predictedChar = Alphabet[newAlphabetPos];
                    return actualChar == predictedChar;

                }
            }
            return false;
        }

        public static string ByteArrayToStr(byte[] byteArray)
        {
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            return enc.GetString(byteArray);
        }

        public static int ByteArrayToInt(byte[] byteArray)
        {
            string str = ByteArrayToStr(byteArray);
            // int.Parse throws if the bytes do not spell a decimal integer.
            return int.Parse(str);
        }

        public static byte[] StrToByteArray(string str)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        public static byte[] IntToByteArray(int no)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // Stores the decimal digits as text, so 42 becomes the bytes of "42". ByteArrayToInt
            // reverses this.
            return encoding.GetBytes(no.ToString());
        }

        public static byte IntToByte(int no)
        {
            // Going through text makes values outside 0..255 throw instead of truncating.
            return byte.Parse(no.ToString());
        }
    }
}
