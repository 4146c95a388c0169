using System;
using System.Windows.Forms;
using System.IO;

namespace HelpBuilder
{
    /// <summary>
    /// This merges every .doc in a tree into one Word document through one Word instance, in the
    /// order WordToHtml walks them.
    /// </summary>
    public class Docs2Doc
    {
        #region Variables

        /// <summary>
        /// This must be set before Merge, because each merged file updates its progress label.
        /// </summary>
        public static frmPrincipal frm;
        private WordApplication.CCWordApp doc; // obj Word

        private string inputPath = "";
        private string outputFile = "";

        #endregion

        /// <summary>
        /// Inicializa el objeto Word
        /// </summary>
        /// <param name="InputPath"> carpeta de los documentos </param>
        /// <param name="OutputFile"> documento resultante </param>
        public Docs2Doc(string InputPath, string OutputFile)
        {
            inputPath = InputPath;
            outputFile = OutputFile;
            doc = new WordApplication.CCWordApp(); // nuevo obj Word
        }

        public void Merge()
        {
            try
            {
                doc.NewDocument();              // documento resultante
                Recursion(inputPath);           // inserta cada .doc
                doc.SaveAs(outputFile);         // guarda en formato Word 97
                doc.Close();
            }
            finally
            {
                doc.Quit();                     // también si un documento falla
            }
        }

        /// <summary>
        /// Inserta los documentos de un directorio y de sus subdirectorios
        /// </summary>
        /// <param name="InputPath"> ruta de la carpeta </param>
        private void Recursion(string InputPath)
        {
            DirectoryInfo directory = new DirectoryInfo(InputPath);

            // Recorrer los archivos del directorio
            foreach (FileInfo file in directory.GetFiles())
            {
                if (file.Extension.ToLower() == ".doc")
                {
                    doc.InsertFile(file.FullName);

                    frm.lblProgreso.Text = file.Name;
                    Application.DoEvents();
                }
            }
            foreach (DirectoryInfo subDir in directory.GetDirectories())
            {
                Recursion(subDir.FullName);
            }
        }
    }
}
