/*
 * Base for files whose folder subclasses supply. Every operation builds
 * AbsolutePath/Name.Extention and calls System.IO.File on it, so changing Name or Extention
 * redirects later calls, and the defaults give "Default.txt". RelativePath takes no part in the
 * path.
 */
using System.IO;
using System.Text;
namespace Com.Sage.AllaRix.Reusable.FileHandling
{
    public abstract class AbstractFile : IMobileFile
    {
        #region IMobileFile implementation

        public string Name { get; set; } = "Default";

        public string Extention { get; set; } = "txt";

        public abstract string AbsolutePath { get; }

        public string RelativePath { get; set; }

        public string FullFilenameAndPath
        {
            get { return AbsolutePath + "/" + Name + "." + Extention; }
        }

        public bool Exists
        {
            get
            {
                return File.Exists(FullFilenameAndPath);
            }
        }

        public void Delete()
        {
            File.Delete(FullFilenameAndPath);
        }

        /// <summary>
        /// Line reads and writes use ISO-8859-1, while ReadText and Write(string) use the File
        /// defaults, so read text back with the counterpart of the method that wrote it.
        /// </summary>
        public string[] ReadLines()
        {
            return File.ReadAllLines(FullFilenameAndPath, System.Text.Encoding.GetEncoding("iso-8859-1"));
        }

        public string ReadText()
        {
            return File.ReadAllText(FullFilenameAndPath);
        }

        public void Write(string[] lines)
        {
            File.WriteAllLines(FullFilenameAndPath, lines, System.Text.Encoding.GetEncoding("iso-8859-1"));
        }

        public void Write(byte[] bytes)
        {
            File.WriteAllBytes(FullFilenameAndPath, bytes);
        }

        public void Write(string text)
        {
            File.WriteAllText(FullFilenameAndPath, text);
        }

        #endregion
    }
}
