/*
 * Checks the AES string helpers in SecurityTool and the SharpZip pack and unpack helpers. The AES
 * tests encrypt and then decrypt the same text. One of them turns the Base64 cipher into lowercase
 * hex to feed the one-argument AesDecrypt. The zip tests run inside a fresh temporary folder that
 * InTempDir always removes. They build real files or a hand-made archive, then check what ends up
 * on disk.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using NorriTia.Utils;
using Xunit;

namespace NorriTia.Tests
{
    public class SecurityAndZipTests
    {
        [Fact]
        public void AesRoundTripsWithAStringKey()
        {
            string encrypted = SecurityTool.AES.AesEncrypt("密码 pass!", "0123456789abcdef");

            // A method that returned its input unchanged would still round-trip, so this check
            // requires the output to differ from the plain text.
            Assert.NotEqual("密码 pass!", encrypted);
            Assert.Equal("密码 pass!", SecurityTool.AES.AesDecrypt(encrypted, "0123456789abcdef"));
        }

        [Fact]
        public void AesDecryptsAHexStringMadeWithTheBuiltInKey()
        {
            byte[] cipher = Convert.FromBase64String(SecurityTool.AES.AesEncrypt("123qwe!@#", new byte[16]));
            // BitConverter.ToString gives pairs joined by dashes, such as "AB-CD". Stripping the
            // dashes and lowercasing gives "abcd", the plain hex form passed to the one-argument
            // AesDecrypt.
            string hex = BitConverter.ToString(cipher).Replace("-", "").ToLower();

            Assert.Equal("123qwe!@#", SecurityTool.AES.AesDecrypt(hex));
        }

        private static void InTempDir(Action<string> test)
        {
            // The "N" format gives 32 hex digits with no dashes, so each run gets its own folder
            // and never meets files left over from an earlier run.
            string root = Path.Combine(Path.GetTempPath(), "norritia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                test(root);
            }
            finally
            {
                // This recursive delete sits in finally, so the folder is cleared even when an
                // assertion inside the test throws.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void PackedFolderUnpacksToTheSameFiles()
        {
            InTempDir(root =>
            {
                string source = Path.Combine(root, "source"), target = Path.Combine(root, "target"), zip = Path.Combine(root, "pack.zip");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                File.WriteAllText(Path.Combine(source, "a.txt"), "first");
                File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "second");

                Assert.True(SharpZip.PackFiles(zip, source));
                // A zip path whose parent folder does not exist must make PackFiles return false
                // rather than throw.
                Assert.False(SharpZip.PackFiles(Path.Combine(root, "missing", "pack.zip"), source));

                // The target is given once with a trailing separator and once without one
                // ("target2"), so UnpackFiles must accept both forms.
                foreach (string folder in new[] { target + Path.DirectorySeparatorChar, target + "2" })
                {
                    Assert.True(SharpZip.UnpackFiles(zip, folder));
                    Assert.Equal("first", File.ReadAllText(Path.Combine(folder, "a.txt")));
                    Assert.Equal("second", File.ReadAllText(Path.Combine(folder, "sub", "b.txt")));
                }
            });
        }

        [Fact]
        public void EntryClimbingOutOfTheTargetIsNotWritten()
        {
            InTempDir(root =>
            {
                string target = Path.Combine(root, "target"), zip = Path.Combine(root, "evil.zip");
                // The archive is written entry by entry because "../evil.txt" cannot come from
                // packing a real folder. That name points one level above the target, into root.
                using (ZipOutputStream stream = new ZipOutputStream(File.Create(zip)))
                {
                    foreach (string name in new[] { "good.txt", "../evil.txt" })
                    {
                        stream.PutNextEntry(new ZipEntry(name));
                        byte[] data = Encoding.UTF8.GetBytes(name);
                        stream.Write(data, 0, data.Length);
                    }
                }

                SharpZip.UnpackFiles(zip, target + Path.DirectorySeparatorChar);

                Assert.True(File.Exists(Path.Combine(target, "good.txt")));
                // good.txt must still be extracted, so only the climbing entry is skipped and the
                // rest of the archive is still unpacked.
                Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
            });
        }
    }
}
