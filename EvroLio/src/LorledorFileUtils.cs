/*
 * Static file helpers: random unique file names, best-effort deletion, data files that are reset
 * once per day, overwriting a file's contents, and creating a folder under the startup path. The
 * naming methods strip the extension from Path.GetRandomFileName to get an 8-character base. They
 * regenerate that base until no file of that name exists in the given directory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;

namespace EvroLio
{
    public static class LorledorFileUtils
    {
        /// <summary>
        /// Only the 8-character random part is returned, with no directory check, so uniqueness is
        /// not checked here.
        /// </summary>
        public static string GetUnique8FileName()
        {
            return Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
        }
        /// <summary>
        /// Returns a name like "CHAT_" plus 8 random characters, "_" and sequence, e.g. sequence = 3 gives
        /// "CHAT_xxxxxxxx_3.txt". Only the name is returned, not the full path.
        /// </summary>
        public static string GetUnique83TxtNameSeq(string directory, int sequence)
        {
            string filename;
            string fullpath;

            // Each pass builds a fresh random base, and the loop ends at the first name not found
            // by File.Exists in directory.
            do
            {
                string temp = Path.GetRandomFileName();
                filename = "CHAT_" + Path.GetFileNameWithoutExtension(temp) + "_" + sequence.ToString() + ".txt";
                fullpath = Path.Combine(directory, filename);
            }
            while (System.IO.File.Exists(fullpath));

            return filename;
        }
        public static string GetUnique83TxtName(string directory)
        {
            string filename;
            string fullpath;

            // Same retry loop without prefix or sequence, giving names like "ab12cd34.txt".
            do
            {
                string temp = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                filename = temp + ".txt";
                fullpath = Path.Combine(directory, filename);
            }
            while (System.IO.File.Exists(fullpath));

            return filename;

        }

        public static void RemoveTempFile(string file, bool debug)
        {
            // Any exception, such as a locked file or a bad path, is swallowed, so the caller
            // cannot tell whether the file is gone.
            try
            {
                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }
            catch
            {
                // ignore
            }
        }
        /// <summary>
        /// Returns true only if the file already existed and was last written today. Otherwise the
        /// file is created or truncated to a single timestamp line, and false is returned.
        /// </summary>
        public static bool DataFileExist(string file, bool debug)
        {
            bool result = true;

            if (!System.IO.File.Exists(file))
            {
                System.IO.File.WriteAllText(file, "Initial file created on: " + DateTime.Now.ToString());
                result = false;
            }

            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                DateTime txtDateTime = System.IO.File.GetLastWriteTime(file);
                DateTime nowDate = DateTime.Today;

                // Only the date part is compared, so a file written at 23:59 yesterday counts as
                // stale after midnight local time.
                if (txtDateTime.Date < nowDate)
                {
                    // Truncating before writing discards all old content instead of overwriting
                    // just the start.
                    fs.SetLength(0);

                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine("File refreshed on: " + DateTime.Now.ToString());
                    }
                    result = false;
                }
            }

            return result;
        }

        public static void WriteData(string text, string file, bool debug)
        {
            if (!System.IO.File.Exists(file))
            {
                System.IO.File.WriteAllText(file, "Initial file created on: " + DateTime.Now.ToString());
            }

            using (FileStream fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
            {
                // Truncation also removes the header written just above, so the file ends up
                // holding only text plus a newline.
                fs.SetLength(0);

                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(text);
                }
            }
        }

        public static bool CreateFolder(string path, string name, bool debug)
        {
            bool result = true;

            // The folder is created as name directly under ProcessUtils.StartupPath.
            string newPath = Path.Combine(EvroLio.ProcessUtils.StartupPath, name);

            if (!Directory.Exists(newPath))
            {
                try
                {
                    Directory.CreateDirectory(newPath);
                }
                catch (Exception e)
                {
                    // With debug set, the error is shown on row 22 after clearing that line.
                    // Either way the method returns false.
                    if (debug)
                    {
                        Door.GotoXY(1, 22);
                        Door.ClrEol();
                        Door.Write("Failed to create directory: " + e.Message);
                    }
                    result = false;
                }
            }
            return result;
        }
    }
}
