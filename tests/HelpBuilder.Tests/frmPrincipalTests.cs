/*
 * Tests frmPrincipal's menus, buttons and dialogs without showing it, reaching private fields and
 * methods by reflection and answering each window it opens through Ventanas. One test instead
 * starts the built program under mono and watches the X display with xdotool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HelpBuilder;
using Xunit;

namespace HelpBuilder.Tests
{
    public class frmPrincipalTests
    {
        [Fact]
        public void The_first_start_searches_the_disk_for_the_compiler_and_writes_its_folder_to_config_ini()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string config = Path.Combine(folder, "config.ini");
            // With no config.ini the program has no compiler folder, so it must search the disks
            // at start.
            File.Delete(config);
            bool searching = false, stays = true;
            using (Process program = Process.Start("mono", "\"" + Path.Combine(folder, "HelpBuilder.exe") + "\""))
            {
                // Each OnScreen call takes at least 100 ms, so this waits about a minute or more
                // for config.ini, noting whether the search window was ever seen.
                for (int i = 0; i < 600 && !File.Exists(config); i++)
                    searching |= OnScreen("Buscando");
                // The window must vanish within about 20 checks; one check that finds no window
                // makes stays false and ends the loop.
                for (int i = 0; i < 20 && stays; i++)
                    stays = OnScreen("Buscando");
                if (!program.HasExited)
                    program.Kill();
            }
            string[] lines = File.ReadAllLines(config);
            File.Delete(config);
            Assert.True(searching);
            Assert.False(stays);
            Assert.Single(lines);
            // The single line must be a folder holding hhw.exe.
            Assert.True(File.Exists(Path.Combine(lines[0], "hhw.exe")), lines[0]);
        }

        [Fact]
        public void Origen_lists_the_index_files_of_the_source_folder_and_clears_the_index_when_there_is_none()
        {
            frmPrincipal frm = new frmPrincipal();
            string source = Carpetas.Copia("Ayuda");

            // A source folder with an index file fills cmbIndex with its name without extension
            // and sets indexFile to the file name.
            ChooseFolder(frm, source);
            Assert.Equal(source, Find<Label>(frm, "lblOrigen").Text);
            Assert.Equal(new object[] { "indice" }, Find<ComboBox>(frm, "cmbIndex").Items.Cast<object>().ToArray());
            Assert.Equal("indice.txt", frmPrincipal.indexFile);

            // Manual has no index file, so the list empties and indexFile becomes "".
            ChooseFolder(frm, Path.Combine(source, "Manual"));
            Assert.Empty(Find<ComboBox>(frm, "cmbIndex").Items);
            Assert.Equal("", frmPrincipal.indexFile);
        }

        [Fact]
        public void Destino_asks_for_a_chm_or_a_doc_by_mode_and_sets_the_output_folder_and_the_name()
        {
            frmPrincipal frm = new frmPrincipal();
            // ChooseFile returns the filter the save dialog showed; the output folder keeps its
            // trailing slash and the project name drops the extension.
            Assert.Equal("*.chm", ChooseFile(frm, "/tmp/Salida/Mi Ayuda.chm"));
            Assert.Equal("/tmp/Salida/", Find<Label>(frm, "lblDestino").Text);
            Assert.Equal("Mi Ayuda", Find<TextBox>(frm, "txtProyecto").Text);

            // Switching to the merge mode must change the offered filter to .doc.
            Find<RadioButton>(frm, "rbDoc2Doc").Checked = true;
            Assert.Equal("*.doc", ChooseFile(frm, "/tmp/Unido.doc"));
            Assert.Equal("Unido", Find<TextBox>(frm, "txtProyecto").Text);
        }

        [Fact]
        public void Convertir_shows_a_message_and_starts_nothing_without_source_destination_or_name()
        {
            frmPrincipal frm = new frmPrincipal();
            Button convertir = Find<Button>(frm, "btnConvertir");

            // Each click with a missing value opens exactly one message box, which Close answers;
            // pathInput and then pathOutput are filled, while txtProyecto stays empty for the
            // third click.
            Assert.Single(Ventanas.Run(delegate { Click(convertir); }, Close));
            Set(frm, "pathInput", Carpetas.Copia("Ayuda"));
            Assert.Single(Ventanas.Run(delegate { Click(convertir); }, Close));
            Set(frm, "pathOutput", Path.GetTempPath());
            Assert.Single(Ventanas.Run(delegate { Click(convertir); }, Close));
            // The button stays enabled, so no conversion was started.
            Assert.True(convertir.Enabled);
        }

        [Fact]
        public void Contenidos_opens_the_programs_own_help_file_shipped_beside_the_exe()
        {
            frmPrincipal frm = new frmPrincipal();
            // MenuItems[1].MenuItems[0] is the help menu's Contenidos item; it must not throw, and
            // the help file beside the exe must hold both mode pages.
            frm.Menu.MenuItems[1].MenuItems[0].PerformClick();

            string chm = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "word2chm.chm")));
            Assert.StartsWith("ITSF", chm);
            Assert.Contains("Doc2Chm.htm", chm);
            Assert.Contains("Docs2Doc.htm", chm);
        }

        [Fact]
        public void Acerca_de_shows_the_about_dialog_and_Aceptar_closes_it()
        {
            frmPrincipal frm = new frmPrincipal();
            // MenuItems[1].MenuItems[1] opens the about dialog; the answer presses its Aceptar
            // button.
            List<Form> seen = Ventanas.Run(delegate { frm.Menu.MenuItems[1].MenuItems[1].PerformClick(); },
                delegate (Form f) { ((Button)f.Controls.Find("btnAceptar", true)[0]).PerformClick(); });
            Assert.IsType<frmAcercaDe>(Assert.Single(seen));
            Assert.Equal(DialogResult.OK, seen[0].DialogResult);
        }

        [Fact]
        public void Salir_is_refused_with_a_message_while_a_conversion_runs()
        {
            frmPrincipal frm = new frmPrincipal();
            // Reading Handle creates the form's window before the menu is used.
            IntPtr handle = frm.Handle;
            // procesando marks a conversion as running; Salir must then open one message and leave
            // the form alive, while with it false Salir opens nothing and disposes the form.
            Set(frm, "procesando", true);
            Assert.Single(Ventanas.Run(delegate { frm.Menu.MenuItems[0].MenuItems[0].PerformClick(); }, Close));
            Assert.False(frm.IsDisposed);

            Set(frm, "procesando", false);
            Assert.Empty(Ventanas.Run(delegate { frm.Menu.MenuItems[0].MenuItems[0].PerformClick(); }, Close));
            Assert.True(frm.IsDisposed);
        }

        [Fact]
        public void A_compilation_that_leaves_no_chm_is_reported_and_frees_the_form()
        {
            frmPrincipal frm = new frmPrincipal();
            Find<TextBox>(frm, "txtProyecto").Text = "Mi Ayuda";
            Set(frm, "pathTemp", Carpetas.Copia("Ayuda"));
            Set(frm, "procesando", true);
            Find<Button>(frm, "btnConvertir").Enabled = false;

            // CHM_Compiled is private and is called directly with null sender and arguments, as if
            // the compiler had finished.
            MethodInfo compiled = typeof(frmPrincipal).GetMethod("CHM_Compiled", BindingFlags.NonPublic | BindingFlags.Instance);
            // pathTemp holds no compiled file named after the project, so one message must appear
            // and the button must become usable again.
            Assert.Single(Ventanas.Run(delegate { compiled.Invoke(frm, new object[] { null, null }); }, Close));
            Assert.True(Find<Button>(frm, "btnConvertir").Enabled);
        }

        [Fact]
        public void Docs2Doc_disables_Borrar_archivo_temporal_and_Doc2Chm_enables_it_again()
        {
            frmPrincipal frm = new frmPrincipal();
            Find<RadioButton>(frm, "rbDoc2Doc").Checked = true;
            // The merge mode keeps no temporary pages, so chkTemporal is disabled there and
            // re-enabled for CHM.
            Assert.False(Find<CheckBox>(frm, "chkTemporal").Enabled);
            Find<RadioButton>(frm, "rbDoc2Chm").Checked = true;
            Assert.True(Find<CheckBox>(frm, "chkTemporal").Enabled);
        }

        // Whether a window with the name is mapped on the X display; takes about 100 ms.
        private static bool OnScreen(string name)
        {
            // xdotool exits with 0 only when it finds a visible window whose name matches.
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name " + name) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                // The pause paces the callers' polling loops.
                Thread.Sleep(100);
                return xdotool.ExitCode == 0;
            }
        }

        // Chooses a folder in btnOrigen's dialog, as a user does.
        private static void ChooseFolder(frmPrincipal frm, string folder)
        {
            ((FolderBrowserDialog)typeof(frmPrincipal).GetField("fbDialogo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm)).SelectedPath = folder;
            // The private fbDialogo gets its SelectedPath preset; exactly one window must open,
            // and pressing its OK accepts that path.
            Assert.Single(Ventanas.Run(delegate { Click(Find<Button>(frm, "btnOrigen")); }, delegate (Form f) { Press(f, "OK"); }));
        }

        // Types a file name in btnDestino's dialog and saves; returns the name the dialog offered.
        private static string ChooseFile(frmPrincipal frm, string file)
        {
            string offered = null;
            // The combo whose text starts with *. shows the filter; it is recorded, replaced with
            // the full path and saved.
            Ventanas.Run(delegate { Click(Find<Button>(frm, "btnDestino")); }, delegate (Form f)
            {
                foreach (Control c in Ventanas.All(f))
                    if (c is ComboBox && c.Text.StartsWith("*."))
                    {
                        offered = c.Text;
                        c.Text = file;
                    }
                Press(f, "Save");
            });
            return offered;
        }

        private static void Press(Form form, string text)
        {
            // Clicks every button in the form's control tree whose text matches.
            foreach (Control c in Ventanas.All(form))
                if (c is Button && c.Text == text)
                    ((Button)c).PerformClick();
        }

        private static void Close(Form form)
        {
            form.Close();
        }

        private static T Find<T>(frmPrincipal frm, string name) where T : Control
        {
            // The search covers all nested controls; indexing [0] throws if the name is absent.
            return (T)frm.Controls.Find(name, true)[0];
        }

        private static void Set(frmPrincipal frm, string field, object value)
        {
            // Only private instance fields are reached this way; a wrong name makes GetField
            // return null and the call throw.
            typeof(frmPrincipal).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(frm, value);
        }

        // Raises the control's Click as a user's click does, without showing the form.
        private static void Click(Control control)
        {
            // OnClick is protected, so it is reached through reflection; it raises Click although
            // the button has never been shown.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }
    }

    /// <summary>
    /// Runs an action on this thread and answers each window it opens, as a user would.
    /// </summary>
    public static class Ventanas
    {
        /// <summary>
        /// The WinForms timer ticks on this thread only while a message loop runs, as inside a
        /// modal dialog or message box the action opens; an action that opens none gets no answers
        /// and an empty list.
        /// </summary>
        public static List<Form> Run(Action action, Action<Form> answer)
        {
            List<Form> seen = new List<Form>();
            // Forms already open, such as the tested frmPrincipal, are left unanswered.
            List<Form> known = new List<Form>(Application.OpenForms.Cast<Form>());
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // A copy is enumerated because answer may close forms and change OpenForms; each
                // new visible form is answered once.
                foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
                    if (!known.Contains(f) && !seen.Contains(f) && f.Visible)
                    {
                        seen.Add(f);
                        answer(f);
                    }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // The timer is disposed even if the action throws, so no later tick answers other
                // tests' windows.
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>
        /// Yields every descendant depth first, each parent before its children.
        /// </summary>
        public static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }
    }
}
