using System;
using System.IO;

namespace HelpBuilder.Tests
{
    /// <summary>
    /// The test data and the stand-ins' folders.
    /// </summary>
    public static class Carpetas
    {
        /// <summary>
        /// A fresh copy of the tree Datos/name, so that a test never changes the data.
        /// </summary>
        public static string Copia(string name)
        {
            string copy = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datos", name);
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(source, copy));
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(source, copy));
            return copy;
        }

        public static string Stubs(string name)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", name);
        }
    }
}
