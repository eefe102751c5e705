/*
 * Collects version data for a list of file paths. Each path becomes a VersionInfoWithDate holding
 * the file's FileVersionInfo, a "major.minor" string and its last write time. A path whose lookup
 * throws is skipped silently, so FileInfos can hold fewer entries than the names passed in, in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CanSnifferWPF
{
    public class VersionExtracter
    {
        public IEnumerable<VersionInfoWithDate> FileInfos
        {
            get
            {
                return fileInfos;
            }
        }

        List<VersionInfoWithDate> fileInfos = new List<VersionInfoWithDate>();

        public VersionExtracter(params string[] names)
        {
            foreach (var name in names)
            {
                // Any exception from reading a file, for example a missing path, drops only that
                // file and the loop continues.
                try
                {
                    fileInfos.Add(new VersionInfoWithDate(name));
                }
                catch
                {
                }
            }
        }
    }
    public class VersionInfoWithDate
    {
        public FileVersionInfo FileVersionInfo
        {
            get;
            private set;
        }
        public String FileVersion
        {
            get;
            private set;
        }
        public DateTime FileDateTime
        {
            get;
            private set;
        }
        public VersionInfoWithDate(string name)
        {
            FileVersionInfo = FileVersionInfo.GetVersionInfo(name);
            FileVersion = FileVersionInfo.FileMajorPart.ToString() + "." + FileVersionInfo.FileMinorPart.ToString();
            // GetLastWriteTime returns local time.
            FileDateTime = File.GetLastWriteTime(name);
        }
    }
}
