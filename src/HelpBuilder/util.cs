using System;
using System.IO;

namespace HelpBuilder
{
    /// <summary>
    /// Utilidades comunes
    /// </summary>
    public class util
    {
        /// <summary>
        /// Busca un archivo en todas las unidades y devuelve la carpeta que lo contiene,
        /// o "" si no se encuentra
        /// </summary>
        /// <param name="fileName"> nombre del archivo </param>
        public static string Find(string fileName)
        {
            foreach (string drive in Environment.GetLogicalDrives())
            {
                string path = Find(new DirectoryInfo(drive), fileName);
                if (path != "")
                    return path;
            }
            return "";
        }

        private static string Find(DirectoryInfo directory, string fileName)
        {
            try
            {
                if (File.Exists(Path.Combine(directory.FullName, fileName)))
                    return directory.FullName;

                foreach (DirectoryInfo subDir in directory.GetDirectories())
                {
                    // Las carpetas enlazadas se saltan para que la búsqueda termine
                    if ((subDir.Attributes & FileAttributes.ReparsePoint) != 0)
                        continue;
                    string path = Find(subDir, fileName);
                    if (path != "")
                        return path;
                }
            }
            catch
            {
                // Carpeta sin permisos de lectura: se salta
            }
            return "";
        }

        /// <summary>
        /// Indica si el texto es un número entero escrito con dígitos
        /// </summary>
        public static bool isNumeric(string text)
        {
            if (text == "")
                return false;
            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }
    }
}
