// Replacement for BRADEDEX.Compression, a library of the clock's maker that no registry serves:
// only what the Client calls, handed on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace BRADEDEX.Compression
{
    public class Zipper
    {
        private readonly string _packagePath;
        private readonly string _targetDir;

        public Zipper(string packagePath, string targetDir)
        {
            _packagePath = packagePath;
            _targetDir = targetDir;
        }

        /// <summary>
        /// Extracts the named entry of the package into the target folder, overwriting; false when
        /// the package or the entry is missing.
        /// </summary>
        public bool UnCompressFile(string name)
        {
            if (!File.Exists(_packagePath))
            {
                return false;
            }

            using (ZipArchive archive = ZipFile.OpenRead(_packagePath))
            {
                ZipArchiveEntry entry = archive.GetEntry(name);
                if (entry == null)
                {
                    return false;
                }

                entry.ExtractToFile(Path.Combine(_targetDir, name), true);
                return true;
            }
        }
    }
}
