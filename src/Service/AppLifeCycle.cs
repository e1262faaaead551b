using System;
using System.Diagnostics;
using System.IO;
using PelraRex;

namespace PelviNix.Service
{
    public class AppLifeCycle
    {
        public static int KillTask(string exeFileName)
        {
            return 0;
        }

        public static void RestartApplication()
        {
            // The new instance starts before the current one is stopped, and it gets the same
            // UdmUnit.ExeParams arguments.
            Process.Start(AppDomain.CurrentDomain.FriendlyName, UdmUnit.ExeParams); 
            KillTask(AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// Swaps .exe and .old so an executable can be set aside and restored during an update.
        /// Other names are left alone. Setting aside replaces a .old left by an earlier update; restoring
        /// throws if the .exe already exists.
        /// </summary>
        public static void ChangeExeName(string fileName)
        {
            if (fileName.EndsWith(".exe"))
            {
                var newFileName = Path.ChangeExtension(fileName, ".old");
                File.Move(fileName, newFileName, true);
            }
            else if (fileName.EndsWith(".old"))
            {
                var newFileName = Path.ChangeExtension(fileName, ".exe");
                File.Move(fileName, newFileName);
            }
        }
    }
}
