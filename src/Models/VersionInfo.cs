using System.Diagnostics;

namespace PelviNix.Models
{
    public readonly struct VersionInfo
    {
        private readonly int _v1;
        private readonly int _v2;
        private readonly int _v3;
        private readonly int _v4;
        
        public VersionInfo(FileVersionInfo versionInfo)
        {
            _v1 = versionInfo.FileMajorPart;
            _v2 = versionInfo.FileMinorPart;
            _v3 = versionInfo.FileBuildPart;
            _v4 = versionInfo.FilePrivatePart;
        }

        public override string ToString()
        {
            return $"{_v1}.{_v2}.{_v3}.{_v4}";
        }

        public bool Equals(string versionString)
        {
            return ToString() == versionString && versionString.Length > 0;
        }
    }
}
