using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace HelpBuilder
{
    /// <summary>
    /// This converts every .doc in a tree to .htm through one Word instance, numbering the file
    /// names and rewriting links between documents.
    /// </summary>
    public class WordToHtml
    {
        #region Variables

        /// <summary>
        /// This must be set before Convert, because each converted file updates its progress label.
        /// </summary>
        public static frmPrincipal frm;
        private WordApplication.CCWordApp doc; // obj Word

        private int numeracion = 0;
        private string rootPath = "";

        #endregion

        /// <summary>
        /// Inicializa el objeto Word
        /// </summary>
        public WordToHtml()
        {
            // Declaraciones basicas
            doc = new WordApplication.CCWordApp(); // nuevo obj Word
        }

        public void Convert(string InputPath, string OutputPath)
        {
            rootPath = InputPath;
            try
            {
                Recursion(InputPath, OutputPath);   // transforma .doc --> .htm
            }
            finally
            {
                // Word is quit only after the whole tree, or after the document that failed, so one
                // instance serves every document and is not usable after Convert.
                doc.Quit();
            }
        }


        /// <summary>
        /// Convierte un directorio Wordoc a .htm
        /// </summary>
        /// <param name="InputPath"> ruta de la carpeta </param>
        private void Recursion(string InputPath, string OutputPath)
        {
            DirectoryInfo directory = new DirectoryInfo(InputPath);
            Directory.CreateDirectory(OutputPath);

            // Recorrer los archivos del directorio
            FileInfo[] files = directory.GetFiles();
            // The counter restarts per folder at the count of all files, not only .doc files. With
            // 3 files, the first unnumbered document gets "000004".
            numeracion = files.Length;
            foreach (FileInfo file in files)
            {   // Guarda archivo Word como HTML
                if (file.Extension.ToLower() == ".doc")
                {
                    doc.Open(file.FullName);  // Abrir documento

                    string aux = SetNumeracion(file.Name, false);
                    // The last four characters, ".doc", are dropped before ".htm" is added.
                    string FilePath = OutputPath + "\\" + aux.Remove(aux.Length - 4, 4) + ".htm";

                    doc.SaveAsHtml(FilePath);
                    doc.Close();                    // Cerrar documento
                    // Links are rewritten only after Word closes the document, since the page may
                    // still be held open.
                    TransformLinks(InputPath, FilePath); // cambio los links del documento

                    frm.lblProgreso.Text = file.Name;
                    // This lets the form repaint during a long conversion.
                    Application.DoEvents();
                }
                else 
                { // Copia el archivo a la ruta destino
                    // Only .chm files and the index file are copied. Attributes are reset so a
                    // read-only source does not leave read-only copies that block the overwrite on
                    // the next run.
                    if (file.Extension.ToLower() == ".chm" || file.Name == frmPrincipal.indexFile)
                    {   // copiar archivos de ayuda .chm y el archivo de indices
                        string copyPath = OutputPath + "\\" + file.Name;
                        File.Copy(file.FullName, copyPath, true);
                        // poner atributos de lectura/escritura normales
                        File.SetAttributes(copyPath, FileAttributes.Normal);
                    }
                }
            }
            foreach (DirectoryInfo subDir in directory.GetDirectories())
            {
                Recursion(subDir.FullName, OutputPath+ "\\" +subDir.Name);
            }
        }

        private string SetNumeracion(string filename, bool temporal)
        {
            if (filename[0] == frmPrincipal.separator)
                filename = filename.Substring(1, filename.Length-1);
            string numero = "000000";
            string aux = filename.Split(frmPrincipal.separator)[0];
            if (!util.isNumeric(aux))
            {
                numeracion++;
                aux = numeracion.ToString();
                numero = numero.Substring(0, numero.Length - aux.Length) + aux;
                numero += frmPrincipal.separator + filename;
                if (temporal)
                    numeracion--;
            }
            else
            {
                numero = numero.Substring(0, numero.Length - aux.Length);
                numero += filename;
            }   
            return numero;
        }

        #region Cambiar Links

        private void TransformLinks(string actualPath, string htmlFile)
        {
            FileStream stdoc = null;
            if (File.Exists(htmlFile))
            {
                bool IsFileOpen = false;
                // Opening is retried every 100 ms with no limit, until the page can be opened.
                while (!IsFileOpen)
                {
                    try
                    {
                        stdoc = new FileStream(htmlFile, FileMode.Open, FileAccess.ReadWrite);
                        IsFileOpen = true;
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                StreamReader sr = new StreamReader(stdoc, System.Text.Encoding.GetEncoding(1252));
                // leer documento
                string texto = sr.ReadToEnd();
                sr.Close();
                stdoc.Close();

                string complement = ".doc\">";
                
                // Each link ending in .doc"> is found and read backwards to its opening quote.
                // href="..\Otro\Tema.doc"> yields "..\Otro\Tema".
                int index=texto.IndexOf(complement);

                while (index > 0)
                {
                    int i = -1;
                    char ch = texto[index + i];
                    ArrayList chars = new ArrayList();
                    while (ch != '\"')
                    {
                        chars.Insert(0, ch);
                        ch = texto[index + (--i)];
                    }
                    string beforeLink = "";
                    string afterLink = "";
                    foreach (char c in chars)
                    {
                        beforeLink += c;
                    }

                    //VERIFICO SI ES UN HIPERVINCULO A INTERNET O DIRECTORIO LOCAL
                    if (!beforeLink.StartsWith("mailto:") && !beforeLink.StartsWith("http:"))
                    {
                        #region Direccionamiento

                        // archivos DOC
                        string[] arelinks = beforeLink.Split('\\');
                        afterLink += arelinks[arelinks.Length - 1] + ".htm";
                        beforeLink += ".doc";

                        // cambiar links de acuerdo a la tabla de contenidos
                        afterLink = Path.GetFileName(afterLink);

                        // direccion absoluta
                        string unlink = Path.GetFileName(beforeLink);
                        string d = beforeLink.Replace(unlink, "");
                        // A relative link is resolved against the folder of the document that
                        // holds it.
                        string dir = Path.GetFullPath(Path.Combine(actualPath, d + unlink));
                        dir = dir.Replace("%20", " ");

                        // The target gets the number Recursion gives it in its own folder: the
                        // folder's file count, plus one for each unnumbered document before it.
                        int numeracionActual = numeracion;
                        DirectoryInfo carpeta = new DirectoryInfo(Path.GetDirectoryName(dir));
                        FileInfo[] destino = carpeta.Exists ? carpeta.GetFiles() : new FileInfo[0];
                        numeracion = destino.Length;
                        foreach (FileInfo file in destino)
                        {
                            if (String.Compare(file.Name, Path.GetFileName(dir), true) == 0)
                                break;
                            if (file.Extension.ToLower() == ".doc")
                                SetNumeracion(file.Name, false);
                        }
                        // temporal takes that number without using it up.
                        afterLink = SetNumeracion(afterLink, true);
                        numeracion = numeracionActual;

                        // direccion relativa destino (hacia la carpeta otro directorio)
                        string path = SetRelativePath(actualPath, dir);

                        afterLink = path + afterLink;

                        // Replace changes every copy of this link in the page at once.
                        texto = texto.Replace(beforeLink, afterLink);

                        // proximo link a cambiar
                        index -= beforeLink.Length;

                        #endregion
                    }
                    else index += complement.Length;

                    // The search resumes before the replaced text and never starts below zero.
                    index = index > 0 ? index : 0;
                    index = texto.IndexOf(complement, index);
                }

                // reescribir el htmlFile
                stdoc = new FileStream(htmlFile, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(stdoc, System.Text.Encoding.GetEncoding(1252));
                sw.Write(texto);
                sw.Flush();
                sw.Close();
                stdoc.Close();
            }
        }

        /// <summary>
        /// One "../" is added per origin segment below rootPath. With root "C:\doc", origin
        /// "C:\doc\A\B" gives two, and destination "C:\doc\C\x.doc" gives "../../C/".
        /// </summary>
        private string SetRelativePath(string origenPath, string destinoPath)
        {
            // si la nueva ruta es poder buscar el htm
            string relativePath = "";

            origenPath = origenPath.Replace(rootPath, "");
            origenPath = origenPath.Replace("\\", "/");

            destinoPath = destinoPath.Replace(rootPath, "");
            destinoPath = destinoPath.Replace("\\", "/");

            if (destinoPath[0] == '/')
                destinoPath = destinoPath.Substring(1, destinoPath.Length - 1);

            // la ruta destino contiene el nombre del archivo
            string[] ar = destinoPath.Split('/');
            string archivo = ar[ar.Length - 1];
            // remuevo el archivo de la ruta destino
            destinoPath = destinoPath.Replace(archivo, "");

            // tengo que remontarme a la ruta origen
            string[] ao = origenPath.Split('/');

            for (int i = 0; i < ao.Length - 1; i++)
                relativePath += "../";

            // agrega la ruta en la que se encuentra el archivo
            relativePath += destinoPath;

            return relativePath;
        }

        #endregion
    }
}
