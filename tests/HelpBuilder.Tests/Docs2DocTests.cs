/*
 * Merges a copy of Datos/Ayuda with Docs2Doc and reads the result back as plain text through
 * soffice to check its content, its order and its file format.
 */
using System;
using System.Diagnostics;
using System.IO;
using HelpBuilder;
using Xunit;

namespace HelpBuilder.Tests
{
    public class Docs2DocTests
    {
        [Fact]
        public void Merge_joins_every_document_of_the_tree_into_one_doc_a_folders_files_before_its_subfolders()
        {
            string input = Carpetas.Copia("Ayuda");
            string output = Path.Combine(input, "Unido.doc");
            // Merge writes each file name to Docs2Doc.frm's progress label; a frmPrincipal is
            // built before it.
            new frmPrincipal();

            new Docs2Doc(input, output).Merge();

            string text = Texto(output);
            int uso = text.IndexOf("Uso del programa"), intro = text.IndexOf("Introducción al programa"), detalle = text.IndexOf("Detalle del manual");
            Assert.True(uso >= 0 && intro >= 0, text);
            // Detalle lies in the Manual subfolder, and Recursion inserts a folder's files before
            // visiting its subfolders, so Detalle must follow both root documents; the order of
            // Uso and Intro is not checked.
            Assert.True(detalle > uso && detalle > intro, text);
            // The first four bytes must match a fixed signature; code page 1252 maps each byte to
            // exactly one character for the comparison.
            Assert.Equal("\xD0\xCF\x11\xE0", System.Text.Encoding.GetEncoding(1252).GetString(File.ReadAllBytes(output), 0, 4));
        }

        // The text of a Word document, read back with soffice.
        private static string Texto(string file)
        {
            // --cat prints the document's text on standard output; a profile folder of its own
            // keeps this call apart from other soffice runs.
            ProcessStartInfo info = new ProcessStartInfo("soffice", "-env:UserInstallation=file://" + Path.GetTempPath() + "Docs2DocTests --headless --cat \"" + file + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }
}
