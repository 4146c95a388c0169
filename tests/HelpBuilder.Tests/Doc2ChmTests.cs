/*
 * Runs the whole Word-to-CHM conversion once in a shared fixture, then checks the compiled file,
 * the numbered page names, the rewritten links, the keyword index, the contents tree and the
 * default topic. Parallel runs are turned off for the assembly because tests write frmPrincipal's
 * static fields chmCompilerPath and indexFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using HelpBuilder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelpBuilder.Tests
{
    /// <summary>
    /// Converts the tree Datos/Ayuda once, as frmPrincipal.Word2Chm joins WordToHtml and Html2CHM.
    /// </summary>
    public class Conversion : IDisposable
    {
        /// <summary>
        /// A unique folder that receives WordToHtml's pages and is both input and output of the
        /// compilation.
        /// </summary>
        public string Temp = Path.Combine(Path.GetTempPath(), "Doc2ChmTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// True only if the Compiled event was raised within two minutes.
        /// </summary>
        public bool Compiled;

        public Conversion()
        {
            string input = Carpetas.Copia("Ayuda");
            // The instance is not kept; it is built only for what its constructor sets up before
            // the converters run.
            new frmPrincipal();
            frmPrincipal.chmCompilerPath = Carpetas.Stubs("HTMLHelpWorkshop");
            frmPrincipal.indexFile = "indice.txt";

            // Turns every document of the copied tree into numbered .htm pages under Temp.
            new WordToHtml().Convert(input, Temp);
            // The event stays set once signalled, so WaitOne returns true whether Compiled fires
            // before Compile returns or later; a timeout leaves Compiled false for the first test
            // to report.
            ManualResetEvent done = new ManualResetEvent(false);
            Html2CHM html = new Html2CHM();
            html.Compiled += delegate { done.Set(); };
            html.Compile(Temp, Temp, "Ayuda de prueba", "Ayuda", "Ayudadeprueba");
            Compiled = done.WaitOne(TimeSpan.FromMinutes(2));
        }

        public string Read(string name)
        {
            // Pages are read as code page 1252 so that accented text compares as written.
            return File.ReadAllText(Path.Combine(Temp, name), Encoding.GetEncoding(1252));
        }

        public void Dispose()
        {
            // Runs once after all tests of the class; the source copy made by Carpetas.Copia is
            // not removed.
            Directory.Delete(Temp, true);
        }
    }

    public class Doc2ChmTests : IClassFixture<Conversion>
    {
        private readonly Conversion conversion;

        public Doc2ChmTests(Conversion conversion)
        {
            this.conversion = conversion;
        }

        [Fact]
        public void Convert_and_Compile_give_a_chm_holding_every_page()
        {
            Assert.True(conversion.Compiled);
            // The binary file is decoded as UTF-8 only to search it for the ASCII page names it
            // stores.
            string chm = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(conversion.Temp, "Ayudadeprueba.chm")));
            // ITSF is the text that opens a compiled HTML Help file.
            Assert.StartsWith("ITSF", chm);
            Assert.Contains("/000012,Uso.htm", chm);
            Assert.Contains("/000004,Intro.htm", chm);
            Assert.Contains("/Manual/000003,Detalle.htm", chm);
        }

        [Fact]
        public void A_numbered_name_is_padded_and_the_others_are_numbered_after_the_folders_file_count()
        {
            string[] pages = Directory.GetFiles(conversion.Temp, "*.htm", SearchOption.AllDirectories);
            Array.Sort(pages);
            // Sorting makes the check independent of GetFiles' order; cutting Temp and one
            // separator leaves paths relative to Temp.
            Assert.Equal(new[] { "000004,Intro.htm", "000012,Uso.htm", "Manual/000003,Detalle.htm" },
                Array.ConvertAll(pages, p => p.Substring(conversion.Temp.Length + 1)));
            Assert.True(File.Exists(Path.Combine(conversion.Temp, "indice.txt")));
        }

        [Fact]
        public void Links_to_other_documents_point_at_their_numbered_pages()
        {
            Assert.Contains("href=\"Manual/000003,Detalle.htm\"", conversion.Read("000012,Uso.htm"));
            Assert.Contains("href=\"../000012,Uso.htm\"", conversion.Read("Manual/000003,Detalle.htm"));
            // Intro.doc is unnumbered and lies in another folder: its page is numbered there.
            Assert.Contains("href=\"../000004,Intro.htm\"", conversion.Read("Manual/000003,Detalle.htm"));
        }

        [Fact]
        public void Every_keyword_of_the_index_file_is_an_hhk_entry_pointing_at_its_documents_page()
        {
            string hhk = conversion.Read("Ayudadeprueba.hhk");
            // Four list openings are expected in the index file, no more.
            Assert.Equal(4, Regex.Matches(hhk, "<ul>").Count);
            foreach (string entry in new[] { "Manejo|\\000012,Uso.htm", "Opciones|\\000012,Uso.htm", "Detalles|\\Manual\\000003,Detalle.htm", "Inicio|\\000004,Intro.htm" })
            {
                string[] parts = entry.Split('|');
                // Each keyword's Local value is Temp followed by the backslash path of its page;
                // both parts are escaped because they hold regex metacharacters such as the
                // backslash.
                Assert.Matches("value=\"" + parts[0] + "\">\\s*<param name=\"Local\" value=\"" + Regex.Escape(conversion.Temp) + Regex.Escape(parts[1]) + "\">", hhk);
            }
        }

        [Fact]
        public void An_index_file_that_cannot_be_read_stops_the_compilation_with_its_error()
        {
            string temp = Carpetas.Copia("Ayuda");
            frmPrincipal.chmCompilerPath = Carpetas.Stubs("HTMLHelpWorkshop");
            frmPrincipal.indexFile = "indice.txt";
            // The index names a folder where a document is expected, which Compile must reject.
            File.WriteAllText(Path.Combine(temp, "indice.txt"), "[documento]\nManual/\n[indices]\nCarpeta\n");

            // ThrowsAny also passes for any exception type derived from ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => new Html2CHM().Compile(temp, temp, "Ayuda", "Ayuda", "Ayuda"));
        }

        [Fact]
        public void The_contents_follow_the_folders_with_topic_names_and_the_first_page_is_the_default_topic()
        {
            string hhc = conversion.Read("Ayudadeprueba.hhc");
            // The names are collected in the order they appear in the .hhc.
            string[] names = Regex.Matches(hhc, "name=\"Name\" value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal("Ayuda", names[0]);
            // The two root pages are compared after sorting, since their order is not fixed; the
            // folder and its page must come after them.
            Assert.Equal(new[] { "Intro", "Uso" }, names.Skip(1).Take(2).OrderBy(n => n));
            Assert.Equal(new[] { "Manual", "Detalle" }, names.Skip(3));

            // The first Local entry of the contents is the page the project must name, prefixed by
            // .\, as its Default topic.
            string first = Path.GetFileName(Regex.Match(hhc, "name=\"Local\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("Default topic=.\\" + first, conversion.Read("Ayudadeprueba.hhp"));
        }
    }
}
