// Stand-in for the SemVer library's SemVer.SemVer type (not served here). Written from its
// callers: parses "MAJOR.MINOR.PATCH[-PRERELEASE][+BUILDMETADATA]" (semver 2.0).
using System;
using System.Text.RegularExpressions;

namespace SemVer
{
    public class SemVer
    {
        private static readonly Regex Pattern = new Regex(
            @"^(0|[1-9]\d*)\.(0|[1-9]\d*)\.(0|[1-9]\d*)(?:-([0-9A-Za-z-]+(?:\.[0-9A-Za-z-]+)*))?(?:\+([0-9A-Za-z-]+(?:\.[0-9A-Za-z-]+)*))?$");

        public SemVer(string version)
        {
            var m = version == null ? Match.Empty : Pattern.Match(version);
            if (!m.Success)
            {
                throw new ArgumentException($"'{version}' is not a semantic version.", nameof(version));
            }

            Major = int.Parse(m.Groups[1].Value);
            Minor = int.Parse(m.Groups[2].Value);
            Patch = int.Parse(m.Groups[3].Value);
            PreReleaseIdentifiers = m.Groups[4].Success ? m.Groups[4].Value.Split('.') : new string[0];
            BuildMetadataIdentifiers = m.Groups[5].Success ? m.Groups[5].Value.Split('.') : new string[0];
        }

        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public string[] PreReleaseIdentifiers { get; }
        public string[] BuildMetadataIdentifiers { get; }
        public bool IsPreRelease => PreReleaseIdentifiers.Length > 0;
    }
}
