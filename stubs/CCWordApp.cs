// STAND-IN: replaces the Microsoft Word automation wrapper WordApplication.CCWordApp, which needs
// Word itself. It has only the members WordToCHM calls and does the work with LibreOffice in
// headless mode (soffice, from libreoffice-writer-nogui), with a profile folder of its own.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WordApplication
{
    public class CCWordApp
    {
        private string profile = Path.Combine(Path.GetTempPath(), "CCWordApp-" + Guid.NewGuid().ToString("N"));
        // The active document: the files it is made of (one after Open, the inserted ones after NewDocument).
        private List<string> document = new List<string>();

        public void Open(string fileName)
        {
            document = new List<string> { Local(fileName) };
        }

        public void NewDocument()
        {
            document = new List<string>();
        }

        public void InsertFile(string fileName)
        {
            document.Add(Local(fileName));
        }

        public void Close()
        {
            document = new List<string>();
        }

        public void Quit()
        {
            if (Directory.Exists(profile))
                Directory.Delete(profile, true);
        }

        /// <summary>
        /// Saves the active document as a web page at exactly this path, as Word does: supporting
        /// files go to the folder "name_archivos" with its filelist.xml, and a link to another .doc
        /// is written as the full path of that document.
        /// </summary>
        public void SaveAsHtml(string fileName)
        {
            fileName = Local(fileName);
            string html = ToHtml(document[0], "0");
            string work = Path.GetDirectoryName(html);
            string folder = Path.GetFileNameWithoutExtension(fileName) + "_archivos";
            string folderPath = Path.Combine(Path.GetDirectoryName(fileName), folder);
            Directory.CreateDirectory(folderPath);
            StringBuilder fileList = new StringBuilder("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\">\n <o:MainFile HRef=\"../" + Path.GetFileName(fileName) + "\"/>\n");
            foreach (string file in Directory.GetFiles(work))
            {
                if (file == html) continue;
                File.Copy(file, Path.Combine(folderPath, Path.GetFileName(file)), true);
                fileList.Append(" <o:File HRef=\"" + Path.GetFileName(file) + "\"/>\n");
            }
            File.WriteAllText(Path.Combine(folderPath, "filelist.xml"), fileList + " <o:File HRef=\"filelist.xml\"/>\n</xml>\n");

            string text = Regex.Replace(File.ReadAllText(html), "(href|src)=\"([^\"#:]+)\"", delegate (Match m)
            {
                string target = new Uri(new Uri(work + "/"), m.Groups[2].Value).LocalPath;
                if (target.ToLower().EndsWith(".doc"))
                    return m.Groups[1].Value + "=\"" + target + "\"";
                if (File.Exists(target) && Path.GetDirectoryName(target) == work)
                    return m.Groups[1].Value + "=\"" + folder + "/" + m.Groups[2].Value + "\"";
                return m.Value;
            });
            File.WriteAllText(fileName, text);
            Directory.Delete(work, true);
        }

        /// <summary>
        /// Saves the active document at this path in Word 97 .doc format, the inserted files' content one after another.
        /// </summary>
        public void SaveAs(string fileName)
        {
            fileName = Local(fileName);
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < document.Count; i++)
            {
                string text = File.ReadAllText(ToHtml(document[i], i.ToString()));
                Match m = Regex.Match(text, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                body.Append(m.Groups[1].Value);
            }
            string merged = Path.Combine(profile, Path.GetFileNameWithoutExtension(fileName) + ".html");
            File.WriteAllText(merged, "<html><head><meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\"/></head><body>" + body + "</body></html>");
            Soffice("--infilter=\"HTML (StarWriter)\" --convert-to \"doc:MS Word 97\" --outdir \"" + profile + "\" \"" + merged + "\"");
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Move(Path.ChangeExtension(merged, ".doc"), fileName);
        }

        // Converts one document to HTML in a work folder of its own and returns the page's path.
        private string ToHtml(string fileName, string name)
        {
            string work = Path.Combine(profile, name);
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            Directory.CreateDirectory(work);
            Soffice("--convert-to html --outdir \"" + work + "\" \"" + fileName + "\"");
            return Path.Combine(work, Path.GetFileNameWithoutExtension(fileName) + ".html");
        }

        // Word takes Windows paths, whose separator is the backslash.
        private static string Local(string path)
        {
            return path.Replace('\\', '/');
        }

        private void Soffice(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("soffice", "-env:UserInstallation=\"" + new Uri(profile + "/user").AbsoluteUri + "\" --headless " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (!output.Contains(" -> "))
                    throw new IOException("soffice: " + output);
            }
        }
    }
}
