/*
 * Unpacks the gzip file named by the first command-line argument into a file with the same name
 * minus its last extension, then deletes the compressed file. It does nothing if there is no
 * argument, the file is missing, or the extension is not .gz.
 */
using System.IO;
using System.IO.Compression;

namespace LorbeRo.Installer.Decompress
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args != null && args.Length > 0)
            {
                string path = args[0];

                if (File.Exists(path))
                {
                    // Extension match ignores case, so "a.GZ" is unpacked too; any other file,
                    // e.g. "a.tgz", is left as it is.
                    switch (Path.GetExtension(path).ToLowerInvariant())
                    {
                        case ".gz":
                            GZipDecompress(path);
                            // This runs only after decompression returns, so an exception there
                            // leaves the .gz file in place.
                            File.Delete(path);
                            break;
                    }
                }
            }
        }

        static void GZipDecompress(string fileName)
        {
            using (GZipStream source = new GZipStream(File.OpenRead(fileName), CompressionMode.Decompress))
            {
                // For a rooted name, Path.Combine returns its rooted second part, so C:\x\a.txt.gz
                // becomes C:\x\a.txt. A relative data\a.txt.gz lands under the application's base
                // directory, not the working directory.
                string dest = Path.Combine(Path.IsPathRooted(fileName) ? Path.GetFullPath(fileName) : System.AppDomain.CurrentDomain.BaseDirectory, Path.ChangeExtension(fileName, null));

                using (FileStream temp = File.Create(dest))
                {
                    byte[] buffer = new byte[32768];
                    int read = source.Read(buffer, 0, buffer.Length);
                    // Read returns 0 only at the end of the decompressed data, which ends the
                    // copy.
                    while (read > 0)
                    {
                        temp.Write(buffer, 0, read);
                        read = source.Read(buffer, 0, buffer.Length);
                    }
                }
            }
        }
    }
}
