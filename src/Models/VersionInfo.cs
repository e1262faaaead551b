using System.Diagnostics;

namespace PelviNix.Models
{
    public readonly struct VersionInfo
    {
        private readonly int _major;
        private readonly int _minor;
        private readonly int _build;
        private readonly int _private;
        
        public VersionInfo(FileVersionInfo versionInfo)
        {
            _major = versionInfo.FileMajorPart;
            _minor = versionInfo.FileMinorPart;
            _build = versionInfo.FileBuildPart;
            _private = versionInfo.FilePrivatePart;
        }

        public override string ToString()
        {
            return $"{_major}.{_minor}.{_build}.{_private}";
        }

        public bool Equals(string versionString)
        {
            // Compares against that text; an empty string never matches.
            return ToString() == versionString && versionString.Length > 0;
        }
    }
}
