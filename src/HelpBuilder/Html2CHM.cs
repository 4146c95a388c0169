/*
 * Builds a compiled HTML Help file from a folder of converted pages. Compile writes the project
 * (.hhp), contents (.hhc) and index (.hhk) files into the temporary folder, then starts hhc.exe on
 * the project. The index is written first, from the keyword text file named by
 * frmPrincipal.indexFile; each keyword points at the page of the document listed above it. A
 * recursive folder walk then lists images and pages under [FILES], nests one contents list per
 * folder, and records the first page it meets as the default topic. The three writers are fields
 * shared by every step and stay open until Compile closes them; Compiled is raised once the
 * compiler process exits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace HelpBuilder
{
    /// <summary>
    /// ContentsFile: Creacion del Contents File
    /// IndexFile: Creacion del Index File
    /// Project File: Creacion del Project File
    /// </summary>
    public class Html2CHM
    {
        #region Variables

        /// <summary>
        /// Raised from proceso_Exited with a null sender and null arguments, so listeners learn
        /// only that hhc.exe ended, not whether it succeeded.
        /// </summary>
        public event EventHandler Compiled;
        /// <summary>
        /// Set by BuildDirectoryContents to the first page it lists, as a path relative to tempDir,
        /// and read by Compile after the walk.
        /// </summary>
        private String DefaultTopic = "";   // pagina de inicio del chm
        // Project File components
        private StreamWriter fileHHP;
        // Contents File components
        private StreamWriter fileHHC;
        // Index File components
        private StreamWriter fileHHK;
        /// <summary>
        /// Root of the temporary tree; BuildDirectoryContents strips it from a folder path to make
        /// DefaultTopic relative.
        /// </summary>
        private string tempDir = "";
        /// <summary>
        /// Counter for SetNumeracion; its only call passes temporal as true, so the counter here
        /// stays at 0.
        /// </summary>
        private int numeracion = 0;

        #endregion

        /// <summary>
        /// crea los archivos temporales y compila el chm 
        /// </summary>
        /// <param name="tempPath"> directorio de archivos temporales </param>
        /// <param name="ProjectName"> Nombre del proyecto </param>
        /// <param name="title"> titulo de la ayuda </param>
        /// <param name="root"> nombre del proyecto </param>
        public void Compile(string outputPath, string tempPath, string title, string root, string ProjectName)
        {
            // Must be set before BuildDirectoryContents runs, because DefaultTopic is computed
            // relative to it.
            tempDir = tempPath;

            // The writers are opened before any section is written, because
            // AddNewIndexEntriesFromTXT and BuildDirectoryContents write through these fields and
            // do not open them.
            fileHHP = new StreamWriter(tempPath + "\\" + ProjectName + ".hhp", false, System.Text.Encoding.GetEncoding(1252));
            fileHHC = new StreamWriter(tempPath + "\\" + ProjectName + ".hhc", false, System.Text.Encoding.GetEncoding(1252));
            fileHHK = new StreamWriter(tempPath + "\\" + ProjectName + ".hhk", false, System.Text.Encoding.GetEncoding(1252));

            // Project File
            fileHHP.WriteLine("[OPTIONS]");
            fileHHP.WriteLine("Binary Index=Yes");
            fileHHP.WriteLine("Compatibility=1.1 or later");
            // The .chm is produced in the temporary folder next to the project, not in outputPath.
            fileHHP.WriteLine("Compiled file=" + tempPath + "\\" + ProjectName + ".chm");
            fileHHP.WriteLine("Contents file=" + tempPath + "\\" + ProjectName + ".hhc");
            fileHHP.WriteLine("Display compile notes=No");
            fileHHP.WriteLine("Display compile progress=No");
            fileHHP.WriteLine("Index file=" + tempPath + "\\" + ProjectName + ".hhk");
            fileHHP.WriteLine("Language=0xc0a Español (alfabetización internacional)");
            fileHHP.WriteLine("Title=" + title);

            // Contents File
            fileHHC.WriteLine("<html>");
            fileHHC.WriteLine("<!-- Sitemap 1.0 -->");
            fileHHC.WriteLine("<object type=\"text/site properties\">");
            fileHHC.WriteLine("  <param name=\"SiteType\" value=\"toc\">");
            fileHHC.WriteLine("  <param name=\"Image Width\" value=\"16\">");
            fileHHC.WriteLine("  <param name=\"Window Styles\" value=\"0x800002\">");
            fileHHC.WriteLine("  <param name=\"ExWindow Styles\" value=\"0x100\">");
            fileHHC.WriteLine("</object>");

            // Index file
            fileHHK.WriteLine("<html><body>");
            // The index is built before the [FILES] section. If reading the keyword file fails,
            // all three writers are closed there and the exception leaves Compile, so no compile
            // is started.
            AddNewIndexEntriesFromTXT(tempPath);

            fileHHP.WriteLine();
            fileHHP.WriteLine("[FILES]");
            // root is only the title of the top contents node; the tree itself is read from
            // tempPath.
            BuildDirectoryContents(root, tempPath, "");

            // DefaultTopic is known only after the walk, so it goes into a second [OPTIONS]
            // section appended after [FILES]. If no folder contributed a page, no default topic is
            // written.
            if (DefaultTopic != "")
            {
                fileHHP.WriteLine("[OPTIONS]");
                fileHHP.WriteLine("Default topic=" + DefaultTopic);
            }

            fileHHC.WriteLine("</html>");
            fileHHK.WriteLine("</body></html>");
            // The writers are closed, and so flushed, before hhc.exe is started, because the
            // compiler reads these files from disk.
            fileHHK.Close();
            fileHHC.Close();
            fileHHP.Close();

            // Compilar
            CompileToCHM(tempPath + "\\" + ProjectName + ".hhp");
        }

        /// <summary>
        /// ejecuta el compilador HTML de microsoft
        /// </summary>
        /// <param name="FileProject"> nombre del proyecto </param>
        private void CompileToCHM(string FileProject)
        {
            // Process.Start returns at once, so Compile does not wait for the .chm; the project
            // path is quoted so folders with spaces reach hhc.exe as one argument.
            Process proceso = Process.Start(frmPrincipal.chmCompilerPath + "\\hhc.exe", "\"" + FileProject + "\"");
            // Without EnableRaisingEvents the process never raises Exited, and Compiled would not
            // fire.
            proceso.EnableRaisingEvents = true;
            proceso.Exited += new EventHandler(proceso_Exited);
        }

        private void proceso_Exited(object sender, EventArgs e)
        {
            // Checked for null because raising an event with no subscribers would throw.
            if (Compiled != null)
                Compiled(null, null);
        }

        /// <summary>
        /// ProjectName titles the node only on the first call from Compile; recursive calls pass ""
        /// so the folder name is used instead. The tab argument is indentation only, since nesting
        /// comes from the ul elements.
        /// </summary>
        private void BuildDirectoryContents(string ProjectName, string tempPath, string tab)
        {
            bool existeHTM = false;
            string actualTab = "";

            // obtener los archivos del directorio
            DirectoryInfo drt = new DirectoryInfo(tempPath);
            DirectoryInfo[] directories = drt.GetDirectories();
            FileInfo[] files = drt.GetFiles();

            // A folder holding any .xml file other than the index file has its .htm pages left out
            // of [FILES] and out of the contents, because existeHTM then stays false.
            bool existeHTMLwithContent = false;
            foreach (FileInfo file in files)
            {
                string extension = Path.GetExtension(file.FullName).ToLower();
                if( extension == ".xml" && file.Name != frmPrincipal.indexFile){
                    existeHTMLwithContent = true;
                    break ;
                }
            }

            foreach (FileInfo file in files)
            {
                string extension = Path.GetExtension(file.FullName).ToLower();
                // Images are listed in [FILES] in every folder, whatever the .xml check found.
                if (extension == ".jpg" || extension == ".png" || extension == ".gif" || extension == ".wmz" || extension == ".tif" || extension == ".bmp")  // Archivos Imagen
                    fileHHP.WriteLine(file.FullName);
                else
                    if (!existeHTMLwithContent && extension == ".htm")  // Archivos .htm
                    {
                        existeHTM = true;
                        fileHHP.WriteLine(file.FullName);
                    }
            }

            // A folder with no subfolders writes no contents node at all; only its files reach
            // [FILES] through the loop above.
            if (directories.Length == 0) return;    //solo utiliza directorios ul-li

            fileHHC.WriteLine(tab + "<ul>");
            fileHHC.WriteLine(tab + "  <li><object type=\"text/sitemap\">");
            if (ProjectName == "")
                fileHHC.WriteLine(tab + "    <param name=\"Name\" value=\"" + drt.Name + "\">");
            else
                fileHHC.WriteLine(tab + "    <param name=\"Name\" value=\"" + ProjectName + "\">");

            fileHHC.WriteLine(tab + "  </object>");

            #region existe HTM

            if (existeHTM)
            {
                // actualTab stays "" when the folder has no listed pages, so its child folders are
                // then written unindented.
                actualTab = tab + "  ";

                fileHHC.WriteLine(actualTab + "<ul>");
                actualTab += "  ";

                foreach (FileInfo file in files)
                {   
                    if (Path.GetExtension(file.FullName).ToLower() == ".htm")
                    {
                        fileHHC.WriteLine(actualTab + "<li><object type=\"text/sitemap\">");
                        fileHHC.WriteLine(actualTab + "  <param name=\"Name\" value=\"" + GetTema(file.Name) + "\">");
                        fileHHC.WriteLine(actualTab + "  <param name=\"Local\" value=\"" + file.FullName + "\">");
                        fileHHC.WriteLine(actualTab + "</object>");
                        // The walk lists the root folder's pages before recursing. For example,
                        // with tempDir C:\t, the first page C:\t\Cap1\000001<sep>Intro.htm gives
                        // .\Cap1\000001<sep>Intro.htm.
                        if (DefaultTopic == "")
                            DefaultTopic = "." + tempPath.Replace(tempDir, "") + "\\" + file.Name;
                    }
                }

                // Drops the extra two spaces added for the list items, leaving actualTab at tab
                // plus two for the child folders below.
                actualTab = actualTab.Remove(actualTab.Length - 2, 2);
                fileHHC.WriteLine(actualTab + "</ul>");
                // Para subir al CHM los otros archivos de ayuda
                foreach (FileInfo file in files)
                {
                    if (Path.GetExtension(file.FullName).ToLower() == ".chm")
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file.FullName);
                        fileHHC.WriteLine(tab + "  <object type=\"text/sitemap\">");
                        // For a file Ayuda.chm this writes Ayuda.chm::/Ayuda.hhc, which assumes
                        // the merged help keeps a contents file of the same base name. Merge
                        // entries are written only when the folder also lists pages.
                        fileHHC.WriteLine(tab + "    <param name=\"Merge\" value=\"" + fileName + ".chm::/" + fileName + ".hhc\">");
                        fileHHC.WriteLine(tab + "  </object>");
                    }
                }
            }

            #endregion

            foreach (DirectoryInfo directory in directories)
            {
                // Depth-first recursion, so each subfolder's ul is nested inside this folder's
                // still-open list and closed before the next one starts.
                BuildDirectoryContents("", directory.FullName, actualTab);
            }

            fileHHC.WriteLine(tab + "</ul>");
        }

        #region Metodos_indexFile

        /// <summary>
        /// The file is a sequence of [documento] sections, each giving one document path,
        /// optionally followed by an [indices] section whose non-empty lines are keywords for that
        /// document, ended by the next [documento] marker or the end of the file.
        /// </summary>
        private void AddNewIndexEntriesFromTXT(string tempPath)
        {
            if (File.Exists(tempPath + "\\" + frmPrincipal.indexFile))
            {
                StreamReader file = new StreamReader(tempPath + "\\" + frmPrincipal.indexFile, System.Text.Encoding.UTF7);
                try
                {
                    string linea = file.ReadLine();
                    // An empty keyword file adds no index entries and leaves fileHHK open for
                    // Compile.
                    if( linea == null )
                    {
                        file.Close();
                        return ;
                    }
                    string filePath = "";
                    while (true)
                    {
                        // Only the marker lines pass through here, so the document paths and
                        // keywords read in the inner loops keep their case.
                        linea = linea.ToLower();
                        if (linea.IndexOf("[documento]") >= 0)
                        {
                            while ((linea = file.ReadLine()) != null)
                            {
                                if (linea != "")
                                {
                                    #region Mostrar Documento

                                    // For /Cap1/Intro.doc, fileName is Intro.doc and path becomes
                                    // \Cap1\, then Cap1\ once the leading backslash is trimmed.
                                    string fileName = Path.GetFileName(linea);
                                    string path = linea.Replace(fileName, "").Replace("/", "\\");

                                    if (path != "" && path[0] == '\\')
                                        path = path.Substring(1, path.Length-1); 

                                    // obtener el archivo con su numeracion: a document without a
                                    // number got its own when it was converted, so its page is
                                    // looked up in its folder.
                                    string[] pagina = Directory.GetFiles(tempPath + "\\" + path, "*" + frmPrincipal.separator + Path.GetFileNameWithoutExtension(fileName) + ".htm");
                                    // A page found in the folder keeps its real number prefix.
                                    // Otherwise SetNumeracion, with the counter at 0, returns
                                    // 000001<sep>Intro.doc, and filePath then ends in
                                    // 000001<sep>Intro.htm.
                                    fileName = pagina.Length > 0 ? Path.GetFileName(pagina[0]) : SetNumeracion(fileName, true);
                                    // obtener archivo HTML del documento
                                    filePath = tempPath + "\\" + path + Path.GetFileNameWithoutExtension(fileName) + ".htm";

                                    #endregion

                                    break;
                                }
                            }
                        }
                        // True when the keyword loop stopped on a [documento] line. That line is
                        // already in linea, so reading another line would skip the next document.
                        bool loBuscoTodo = false;
                        if (linea.IndexOf("[indices]") >= 0)
                        {
                            while ((linea = file.ReadLine()) != null)
                            {
                                if (linea != "")
                                {
                                    #region Mostrar Indices

                                    // si el documento es el siguiente documento, termina de buscar los indices
                                    if (linea.IndexOf("[documento]") >= 0)
                                    {
                                        loBuscoTodo = true;
                                        break;
                                    }

                                    #region indexFile

                                    // Each keyword gets its own ul holding one entry linked to the
                                    // current filePath. A keyword that comes before any
                                    // [documento] section links to "".
                                    fileHHK.WriteLine("<ul>");
                                    fileHHK.WriteLine("<li><object type=\"text/sitemap\">");
                                    fileHHK.WriteLine("  <param name=\"Name\" value=\"" + linea + "\">");
                                    fileHHK.WriteLine("  <param name=\"Local\" value=\"" + filePath + "\">");
                                    fileHHK.WriteLine("</object>");
                                    fileHHK.WriteLine("</ul>");

                                    #endregion

                                    #endregion
                                }
                            }
                        }
                        // si encontro los indices de un documento no debo volver a mover el puntero, me lo comi una vez
                        if (!loBuscoTodo)
                        {
                            // Reaching the end of the file here ends the loop; this also covers a
                            // keyword section that ran to the end, where the extra ReadLine
                            // returns null again.
                            if ((linea = file.ReadLine()) == null)
                                break;
                        }
                    }
                    // Cerrar Archivos
                    file.Close();
                }
                catch 
                {
                    // The error reaches the user and no help is compiled with a partial index; the
                    // project's files are closed so the temporary folder can be deleted.
                    file.Close();
                    fileHHK.Close();
                    fileHHC.Close();
                    fileHHP.Close();
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes ".htm" and everything up to the first separator. For example,
        /// 000003&lt;sep&gt;Intro&lt;sep&gt;General.htm gives Intro&lt;sep&gt;General, while a name
        /// with no separator is returned whole.
        /// </summary>
        private string GetTema(string filename)
        {
            filename = filename.Replace(".htm", "");

            string[] aux = filename.Split(frmPrincipal.separator);

            if( aux.Length >= 2 )
                return filename.Remove(0, aux[0].Length + 1);
            return filename;
        }

        #region SetNumeracion

        /// <summary>
        /// A leading separator is dropped first. A name whose first part is not numeric, as judged
        /// by util.isNumeric, gets the incremented counter padded to six digits: with the counter
        /// at 4, Intro.doc gives 000005&lt;sep&gt;Intro.doc, and temporal puts the counter back to
        /// 4. A numeric first part is padded in place, so 12&lt;sep&gt;Intro.doc gives
        /// 000012&lt;sep&gt;Intro.doc.
        /// </summary>
        private string SetNumeracion(string filename, bool temporal)
        {
            if (filename[0] == frmPrincipal.separator)
                filename = filename.Substring(1, filename.Length - 1);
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
        #endregion
    }
}
