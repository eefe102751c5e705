/*
 * Stand-in for the outside XML configuration library's one-line text file (config.txt holds the
 * path of the configuration used last).
 */
namespace OblaLia.XMLLibrary
{
    using System;
    using System.IO;

    public static class FirstLineStringWriter
    {
        /// <summary>
        /// Reads the first line of the file. False when the file is missing or unreadable or the
        /// line is empty.
        /// </summary>
        public static bool ReadFile(string path, out string firstLine)
        {
            firstLine = null;
            try
            {
                if (!File.Exists(path))
                    return false;
                using (var reader = new StreamReader(path))
                    firstLine = reader.ReadLine();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                firstLine = null;
            }
            return !string.IsNullOrWhiteSpace(firstLine);
        }

        /// <summary>
        /// Replaces the file with the one line given. A file that cannot be written is left as it
        /// is: the line is only a hint for the next start.
        /// </summary>
        public static void WriteFile(string path, string line)
        {
            try
            {
                File.WriteAllText(path, (line ?? string.Empty) + Environment.NewLine);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
        }
    }
}
