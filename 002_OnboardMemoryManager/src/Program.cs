/*
 * Starts the application as a single instance. It first looks for another process that has a main
 * window and the same product name, and brings that window forward. Failing that, a global named
 * mutex decides whether this process may run. The mutex owner runs the app inside an
 * AssemblyLoader scoped to a temp folder. If that folder still exists afterwards, the process
 * relaunches itself with the clean argument so that a second process deletes the folder.
 */
using System;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using OnboardMemoryManager.Helpers;
using System.ComponentModel;

namespace OnboardMemoryManager
{
    class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            Process currentProcess = Process.GetCurrentProcess();
            string product = currentProcess.MainModule.FileVersionInfo.ProductName;
            string name = assembly.GetName().Name;

            foreach (var process in Process.GetProcesses())
            {
                if (process.MainWindowHandle == IntPtr.Zero || process.Id == currentProcess.Id)
                {
                    continue;
                }

                // MainModule throws Win32Exception for processes whose modules cannot be read,
                // such as those of other users; those processes are skipped.
                try
                {
                    if (process.MainModule.FileVersionInfo.ProductName != product) { continue; }

                    if(WindowHelpers.BringMainWindowToFront(process))
                    {
                        return;
                    }
                }
                catch(Win32Exception) { }
            }

            // The Global\ prefix shares the mutex name across all sessions on the machine; a
            // process that did not create the mutex exits without doing anything.
            string GlobalMutexId = "Global\\" + name;
            bool created;

            using (Mutex mutex = new Mutex(true, GlobalMutexId, out created))
            {
                if (created)
                {
                    string dirPath = Path.Combine(Path.GetTempPath(), name);

                    if (args.Contains("clean")) // Clean next start of temp files
                    {
                        // The 500 ms pause comes before the delete, while the launching process is
                        // still finishing its exit.
                        Thread.Sleep(500);
                        if (Directory.Exists(dirPath))
                        {
                            Directory.Delete(dirPath, true);
                        }
                    }
                    else
                    {
                        using (AssemblyLoader loader = new AssemblyLoader(dirPath))
                        {
                            App.Main();
                        }

                        if (Directory.Exists(dirPath))
                        {
                            // The mutex is closed first, so the clean process can create it.
                            mutex.Dispose();
                            Process.Start(Assembly.GetExecutingAssembly().Location, "clean");
                        }
                    }
                }
            }
        }
    }
}
