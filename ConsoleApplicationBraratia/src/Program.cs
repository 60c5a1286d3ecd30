/*
 * Encrypts the second command-line argument with Triple DES, keyed by the MD5 hash of the first
 * argument, and prints the ciphertext as Base64.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace ConsoleApplicationBraratia
{
    class Program
    {
        static void Main(string[] args)
        {
            // Fewer than two arguments throws IndexOutOfRangeException here.
            string text = args[1];
            string licence = args[0];
            byte[] textBytes = UTF8Encoding.UTF8.GetBytes(text);
            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            {
                using (MD5 md5 = MD5.Create())
                {
                    tdes.Padding = PaddingMode.PKCS7;
                    // ECB uses no IV, so the same text and licence always give identical output.
                    tdes.Mode = CipherMode.ECB;
                    // MD5 yields 16 bytes, a valid two-key Triple DES key size.
                    tdes.Key = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(licence));
                    ICryptoTransform cTransform = tdes.CreateEncryptor();
                    // PKCS7 pads to whole 8-byte blocks, so 5 text bytes become 8 and 8 bytes
                    // become 16.
                    Byte[] resultByteArray = cTransform.TransformFinalBlock(textBytes, 0, textBytes.Length);

                    Console.WriteLine(Convert.ToBase64String(resultByteArray));
                }
            }
        }
    }
}
