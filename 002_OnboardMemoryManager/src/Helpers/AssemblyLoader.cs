using System;
using System.IO;
using System.Reflection;

namespace OnboardMemoryManager.Helpers
{
    /// <summary>
    /// Resolves the dependency assemblies that the build embeds in the executable (resource name =
    /// file name, e.g. "garlanix.hidppio.dll"). An assembly the runtime cannot find is written to
    /// dirPath and loaded from there. Disposing unhooks the resolver; the files stay for the clean
    /// pass to delete.
    /// </summary>
    public sealed class AssemblyLoader : IDisposable
    {
        private readonly string _dirPath;

        public AssemblyLoader(string dirPath)
        {
            _dirPath = dirPath;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string fileName = new AssemblyName(args.Name).Name + ".dll";
            Assembly executable = typeof(AssemblyLoader).Assembly;

            using (Stream resource = executable.GetManifestResourceStream(fileName))
            {
                // Not one of ours (for example a satellite assembly nobody ships): let the
                // runtime report it as missing.
                if (resource == null)
                {
                    return null;
                }

                Directory.CreateDirectory(_dirPath);
                string path = Path.Combine(_dirPath, fileName);
                using (FileStream file = File.Create(path))
                {
                    resource.CopyTo(file);
                }
                return Assembly.LoadFrom(path);
            }
        }
    }
}
