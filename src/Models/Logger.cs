/*
 * Appends lines stamped with local time, in the form "dd.MM.yyyy HH:mm:ss: message", to one file,
 * and starts the file over once it grows past 50000 bytes.
 */
using System;
using System.IO;

namespace PelviNix.Models
{
    public class Logger
    {
        private readonly string _filePath;

        public Logger(string filePath)
        {
            _filePath = filePath;
        }

        public void Log(string value)
        {
            string message = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + ": " + value;
            AppendLog(message);
        }

        private void AppendLog(string value)
        {
            string[] lines = {value};
            // A missing file, or one over the limit, is overwritten with just this line; for
            // example, at 50001 bytes the next message replaces everything.
            if (File.Exists(_filePath) && !LargeLog())
            {
                File.AppendAllLines(_filePath, lines);
            }
            else
            {
                File.WriteAllLines(_filePath, lines);
            }
        }

        private bool LargeLog()
        {
            return new FileInfo(_filePath).Length > 50000L;
        }
    }
}
