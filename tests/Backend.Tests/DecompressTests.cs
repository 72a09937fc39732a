/*
 * Tests a program that is loaded by its assembly name and run through its entry point with one
 * file path. A .gz file, matched in any letter case, must be unpacked beside itself under its name
 * without the .gz and then deleted, while any other file is left as it was. Each test works in a
 * new random folder under the temp path, which is not removed afterwards.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Xunit;

namespace Backend.Tests
{
    public class DecompressTests
    {
        /// <summary>
        /// The two using blocks dispose the writer before the GZipStream, which flushes the text
        /// and closes the file, so the archive is complete when its path is returned.
        /// </summary>
        private static string WriteGzip(string folder, string name, string text)
        {
            Directory.CreateDirectory(folder);
            string archive = Path.Combine(folder, name);
            using (GZipStream gzip = new GZipStream(File.Create(archive), CompressionMode.Compress))
            using (StreamWriter writer = new StreamWriter(gzip))
            {
                writer.Write(text);
            }
            return archive;
        }

        [Fact]
        public void GzFileGivenByFullPathIsUnpackedBesideItAndDeleted()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string archive = WriteGzip(folder, "notes.txt.gz", "first line\nsecond line\n");

            Assembly.Load("LorbeRo.Installer.Decompress").EntryPoint.Invoke(null, new object[] { new[] { archive } });

            Assert.Equal("first line\nsecond line\n", File.ReadAllText(Path.Combine(folder, "notes.txt")));
            Assert.False(File.Exists(archive));
        }

        [Fact]
        public void UpperCaseGzIsUnpackedAndAnyOtherFileIsKept()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string archive = WriteGzip(folder, "notes.txt.GZ", "first line\n");
            string plain = Path.Combine(folder, "readme.txt");
            File.WriteAllText(plain, "keep me");

            MethodInfo main = Assembly.Load("LorbeRo.Installer.Decompress").EntryPoint;
            main.Invoke(null, new object[] { new[] { archive } });
            main.Invoke(null, new object[] { new[] { plain } });

            Assert.Equal("first line\n", File.ReadAllText(Path.Combine(folder, "notes.txt")));
            Assert.False(File.Exists(archive));
            Assert.Equal("keep me", File.ReadAllText(plain));
        }
    }
}
