/*
 * Keeps static, settable state shared across the program: an array of file entries and a flag for
 * whether they were uploaded.
 */
using Telveren.Cot.Qbo.AppLib;
using System.IO;

namespace Telveren.Cot.Qbo.AppLib
{
    public static class FilePaths
    {

        public static FilePath[] Files { get; set; }

        public static bool FilesUploaded { get; set; }

    }

    public class FilePath
    {

        /// Path to the file
        public string StrFilePath { get; set; }

        public string DirPath { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Stores all three values exactly as given, with no check that they agree with each other.
        /// </summary>
        public void SetStrFilePath(string file, string dirPath, string fileName)
        {
            StrFilePath = file;

            DirPath = dirPath;

            FileName = fileName;
        }
    }

}
