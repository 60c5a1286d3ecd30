/*
 * Runs ConsoleApplicationBraratia.exe with a licence and a text, then checks that its output is
 * that text encrypted with Triple DES in ECB mode with PKCS7 padding, keyed by the MD5 hash of the
 * licence's UTF-8 bytes, and Base64-encoded.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Tests
{
    public class BraratiaTests
    {
        [Fact]
        public void PrintsTheTextEncryptedWithTheLicence()
        {
            var run = ProgramRun.Run("ConsoleApplicationBraratia.exe", "MY-LICENCE", "testo segreto");

            Assert.Equal(0, run.ExitCode);
            using (var tdes = new TripleDESCryptoServiceProvider { Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            using (var md5 = MD5.Create())
            {
                // MD5 yields 16 bytes, a valid Triple DES key length (two-key form).
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes("MY-LICENCE"));
                // Trim drops the line ending after the printed Base64 text, which FromBase64String
                // would otherwise reject.
                var cipher = Convert.FromBase64String(run.Output.Trim());
                var plain = tdes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
                Assert.Equal("testo segreto", Encoding.UTF8.GetString(plain));
            }
        }
    }
}
