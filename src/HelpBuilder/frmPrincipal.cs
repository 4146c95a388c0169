/*
 * A window collects a source folder, an output file name and a conversion type, then runs one of
 * two jobs: turning Word documents into a compiled help file through a Temp folder beside the
 * executable, or merging documents into one .doc. The constructor hands the form to WordToHtml and
 * Docs2Doc through their static frm fields, and several fields are public static, so other classes
 * share this state. On load, the help compiler's folder is found from the registry, then
 * config.ini, and if neither has it, from a disk search on a background thread. The merge finishes
 * inside the click handler, while the help-file job ends in CHM_Compiled; each path then calls
 * RestoreApp.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using System.Text;

namespace HelpBuilder
{
    /// <summary>
    /// Aplicación gráfica principal
    /// </summary>
	public class frmPrincipal : System.Windows.Forms.Form
	{
        public frmPrincipal()
        {
            InitializeComponent();

            // These static references must be set before any conversion starts, so the converter
            // classes can reach this form, for example its public lblProgreso.
            WordToHtml.frm = this;
            Docs2Doc.frm = this;
        }

        #region Componentes
        private System.Windows.Forms.FolderBrowserDialog fbDialogo;
        private System.Windows.Forms.Button btnConvertir;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.MainMenu mnuAplicacion;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miSalir;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.RadioButton rbDoc2Doc;
		private System.Windows.Forms.RadioButton rbDoc2Chm;
		private System.Windows.Forms.TextBox txtProyecto;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblOrigen;
		private System.Windows.Forms.Label lblDestino;
		private System.Windows.Forms.Button btnOrigen;
		private System.Windows.Forms.Button btnDestino;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miAcercaDe;
		private System.Windows.Forms.MenuItem miContenidos;
		public System.Windows.Forms.Label lblProgreso;
		private System.Windows.Forms.SaveFileDialog sfDialogo;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chkTemporal;
        private System.Windows.Forms.ComboBox cmbIndex;
        private System.Windows.Forms.Label label3;        
	
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion		
		
		#region InitializeComponent
		/// <summary>
		/// txtProyecto is disabled, so the project name can only come from the save dialog in
		/// btnDestino_Click. rbDoc2Chm and chkTemporal start checked.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPrincipal));
            this.btnConvertir = new System.Windows.Forms.Button();
            this.fbDialogo = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbDoc2Doc = new System.Windows.Forms.RadioButton();
            this.rbDoc2Chm = new System.Windows.Forms.RadioButton();
            this.mnuAplicacion = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miSalir = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.miContenidos = new System.Windows.Forms.MenuItem();
            this.miAcercaDe = new System.Windows.Forms.MenuItem();
            this.txtProyecto = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblOrigen = new System.Windows.Forms.Label();
            this.lblDestino = new System.Windows.Forms.Label();
            this.btnOrigen = new System.Windows.Forms.Button();
            this.btnDestino = new System.Windows.Forms.Button();
            this.lblProgreso = new System.Windows.Forms.Label();
            this.sfDialogo = new System.Windows.Forms.SaveFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.chkTemporal = new System.Windows.Forms.CheckBox();
            this.cmbIndex = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnConvertir
            // 
            this.btnConvertir.Location = new System.Drawing.Point(328, 160);
            this.btnConvertir.Name = "btnConvertir";
            this.btnConvertir.Size = new System.Drawing.Size(64, 23);
            this.btnConvertir.TabIndex = 1;
            this.btnConvertir.Text = "Convertir";
            this.btnConvertir.Click += new System.EventHandler(this.btnConvertir_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbDoc2Doc);
            this.groupBox1.Controls.Add(this.rbDoc2Chm);
            this.groupBox1.Location = new System.Drawing.Point(8, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(160, 88);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tipo de conversión";
            // 
            // rbDoc2Doc
            // 
            this.rbDoc2Doc.Location = new System.Drawing.Point(16, 56);
            this.rbDoc2Doc.Name = "rbDoc2Doc";
            this.rbDoc2Doc.Size = new System.Drawing.Size(80, 24);
            this.rbDoc2Doc.TabIndex = 1;
            this.rbDoc2Doc.Text = "Docs2Doc";
            this.rbDoc2Doc.CheckedChanged += new System.EventHandler(this.rbDoc2Doc_CheckedChanged);
            // 
            // rbDoc2Chm
            // 
            this.rbDoc2Chm.Checked = true;
            this.rbDoc2Chm.Location = new System.Drawing.Point(16, 24);
            this.rbDoc2Chm.Name = "rbDoc2Chm";
            this.rbDoc2Chm.Size = new System.Drawing.Size(80, 24);
            this.rbDoc2Chm.TabIndex = 0;
            this.rbDoc2Chm.TabStop = true;
            this.rbDoc2Chm.Text = "Doc2Chm";
            this.rbDoc2Chm.CheckedChanged += new System.EventHandler(this.rbDoc2Chm_CheckedChanged);
            // 
            // mnuAplicacion
            // 
            this.mnuAplicacion.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSalir});
            this.menuItem1.Text = "&Archivo";
            // 
            // miSalir
            // 
            this.miSalir.Index = 0;
            this.miSalir.Text = "Salir";
            this.miSalir.Click += new System.EventHandler(this.miSalir_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miContenidos,
            this.miAcercaDe});
            this.menuItem2.Text = "A&yuda";
            // 
            // miContenidos
            // 
            this.miContenidos.Index = 0;
            this.miContenidos.Text = "Contenidos";
            this.miContenidos.Click += new System.EventHandler(this.miContenidos_Click);
            // 
            // miAcercaDe
            // 
            this.miAcercaDe.Index = 1;
            this.miAcercaDe.Text = "Acerca de...";
            this.miAcercaDe.Click += new System.EventHandler(this.miAcercaDe_Click);
            // 
            // txtProyecto
            // 
            this.txtProyecto.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.txtProyecto.Enabled = false;
            this.txtProyecto.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtProyecto.Location = new System.Drawing.Point(184, 128);
            this.txtProyecto.Name = "txtProyecto";
            this.txtProyecto.Size = new System.Drawing.Size(208, 23);
            this.txtProyecto.TabIndex = 3;
            this.txtProyecto.Text = "";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(184, 112);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Nombre del Archivo Final";
            // 
            // lblOrigen
            // 
            this.lblOrigen.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(192)));
            this.lblOrigen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblOrigen.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblOrigen.Location = new System.Drawing.Point(8, 8);
            this.lblOrigen.Name = "lblOrigen";
            this.lblOrigen.Size = new System.Drawing.Size(344, 16);
            this.lblOrigen.TabIndex = 5;
            this.lblOrigen.Text = "[Directorio de Origen]";
            // 
            // lblDestino
            // 
            this.lblDestino.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.lblDestino.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDestino.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblDestino.Location = new System.Drawing.Point(8, 40);
            this.lblDestino.Name = "lblDestino";
            this.lblDestino.Size = new System.Drawing.Size(344, 16);
            this.lblDestino.TabIndex = 6;
            this.lblDestino.Text = "[Directorio Destino]";
            // 
            // btnOrigen
            // 
            this.btnOrigen.Image = ((System.Drawing.Image)(resources.GetObject("btnOrigen.Image")));
            this.btnOrigen.Location = new System.Drawing.Point(360, 4);
            this.btnOrigen.Name = "btnOrigen";
            this.btnOrigen.Size = new System.Drawing.Size(32, 24);
            this.btnOrigen.TabIndex = 7;
            this.btnOrigen.Text = "...";
            this.btnOrigen.Click += new System.EventHandler(this.btnOrigen_Click);
            // 
            // btnDestino
            // 
            this.btnDestino.Image = ((System.Drawing.Image)(resources.GetObject("btnDestino.Image")));
            this.btnDestino.Location = new System.Drawing.Point(360, 36);
            this.btnDestino.Name = "btnDestino";
            this.btnDestino.Size = new System.Drawing.Size(32, 24);
            this.btnDestino.TabIndex = 8;
            this.btnDestino.Text = "...";
            this.btnDestino.Click += new System.EventHandler(this.btnDestino_Click);
            // 
            // lblProgreso
            // 
            this.lblProgreso.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblProgreso.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblProgreso.Location = new System.Drawing.Point(8, 192);
            this.lblProgreso.Name = "lblProgreso";
            this.lblProgreso.Size = new System.Drawing.Size(384, 24);
            this.lblProgreso.TabIndex = 9;
            this.lblProgreso.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sfDialogo
            // 
            this.sfDialogo.Filter = "Todos los archivos  (*.*)|*.*";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 176);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(128, 16);
            this.label2.TabIndex = 10;
            this.label2.Text = "Archivo en proceso...";
            // 
            // chkTemporal
            // 
            this.chkTemporal.Checked = true;
            this.chkTemporal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTemporal.Location = new System.Drawing.Point(184, 160);
            this.chkTemporal.Name = "chkTemporal";
            this.chkTemporal.Size = new System.Drawing.Size(144, 24);
            this.chkTemporal.TabIndex = 11;
            this.chkTemporal.Text = "Borrar archivo temporal";
            // 
            // cmbIndex
            // 
            this.cmbIndex.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(192)));
            this.cmbIndex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIndex.Location = new System.Drawing.Point(184, 80);
            this.cmbIndex.Name = "cmbIndex";
            this.cmbIndex.Size = new System.Drawing.Size(208, 21);
            this.cmbIndex.TabIndex = 12;
            this.cmbIndex.SelectedIndexChanged += new System.EventHandler(this.cmbIndex_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(184, 64);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 16);
            this.label3.TabIndex = 13;
            this.label3.Text = "Archivo de índices";
            // 
            // frmPrincipal
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(402, 219);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbIndex);
            this.Controls.Add(this.chkTemporal);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblProgreso);
            this.Controls.Add(this.btnDestino);
            this.Controls.Add(this.btnOrigen);
            this.Controls.Add(this.lblDestino);
            this.Controls.Add(this.lblOrigen);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtProyecto);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnConvertir);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mnuAplicacion;
            this.Name = "frmPrincipal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WordToCHM";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmPrincipal_Closing);
            this.Load += new System.EventHandler(this.frmPrincipal_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        #region Variables globales
        /// <summary>
        /// Folder of hhw.exe, with empty meaning not found yet. It is set in frmPrincipal_Load or
        /// BuscarCompiler.
        /// </summary>
        public static string chmCompilerPath = "";
        private string pathInput = "";
        private string pathOutput = "";
        private string pathTemp = "";
        /// <summary>
        /// True from the start of a conversion until RestoreApp. frmPrincipal_Closing reads it to
        /// refuse closing.
        /// </summary>
        private bool procesando = false;
        public static char separator = ',';
        public static char indexSeparator = '!';
        /// <summary>
        /// Bare file name of the chosen index, such as "indice.txt", or empty when the source
        /// folder has no .txt files.
        /// </summary>
        public static string indexFile = "";
        #endregion

        #region main
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
		static void Main() 
		{
			Application.Run(new frmPrincipal());
		}

        /// <summary>
        /// Converter del archivo de entrada
        /// </summary>
        private void btnConvertir_Click(object sender, System.EventArgs e)
        {
            // Comprobaciones
            if (pathInput == "")
            {
                MessageBox.Show("Debe seleccionar la carpeta de origen que contiene los archivos a convertir");
                return;
            }

            if (pathOutput == "")
            {
                MessageBox.Show("Debe seleccionar la carpeta destino donde se generará el archivo resultante");
                return;
            }

            if (txtProyecto.Text == "")
            {
                MessageBox.Show("Introduzca un nombre de proyecto para el archivo de conversión");
                return;
            }

            // Inicialización del proceso
            btnConvertir.Enabled = false;
            // On the help-file path this stays true after the handler returns, until CHM_Compiled
            // calls RestoreApp.
            procesando = true;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // Lanzar la conversión
                if (rbDoc2Chm.Checked)
                {
                    // The Temp folder is emptied before each run, so files from an earlier run do
                    // not end up in the new help file.
                    pathTemp = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Temp";
                    if (System.IO.Directory.Exists(pathTemp))
                        System.IO.Directory.Delete(pathTemp, true);

                    // Any old output is removed first, because File.Move in CHM_Compiled throws if
                    // the destination already exists.
                    if (System.IO.File.Exists(pathOutput + "\\" + txtProyecto.Text + ".chm"))
                        System.IO.File.Delete(pathOutput + "\\" + txtProyecto.Text + ".chm");

                    Word2Chm();
                    // Only the cursor is reset here; the button stays disabled until CHM_Compiled
                    // runs RestoreApp.
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    this.Cursor = Cursors.WaitCursor;

                    if (System.IO.File.Exists(pathOutput + "\\" + txtProyecto.Text + ".doc"))
                        System.IO.File.Delete(pathOutput + "\\" + txtProyecto.Text + ".doc");

                    // The output is the chosen folder plus the project name plus ".doc", for
                    // example C:\out\ and "manual" give C:\out\\manual.doc.
                    Docs2Doc opd = new Docs2Doc(pathInput, pathOutput + "\\" + txtProyecto.Text + ".doc");
                    opd.Merge();
                    RestoreApp();
                    MessageBox.Show("Conversión realizada!");
                }
            }
            catch (Exception ex)
            {
                // A failure on either path re-enables the form through RestoreApp, which may also
                // delete the Temp folder.
                MessageBox.Show("Operación no realizada!.\n" + ex.Message);
                RestoreApp();
            }
        }

        /// <summary>
        /// Conversión de un documento Word a archivo CHM
        /// </summary>
        private void Word2Chm()
        {
            // HTML is written into pathTemp, which Compile then reads as its source.
            WordToHtml wordhtml = new WordToHtml();
            // Word2Html
            wordhtml.Convert(pathInput, pathTemp);

            // Html2Chm
            Html2CHM html = new Html2CHM();
            // The handler is attached before Compile, so a Compiled event raised during the call
            // is not lost.
            html.Compiled += new EventHandler(CHM_Compiled);
            // Obtener el nombre de la subcarpeta que estará en el archivo .chm
            string[] dirArray = pathInput.Split('\\', '/');
            // Example: pathInput C:\docs\manual gives the subfolder "manual", and project "My
            // Help" gives "MyHelp" as the last argument. CHM_Compiled looks for that same
            // space-free name in pathTemp.
            html.Compile(pathOutput, pathTemp, txtProyecto.Text,
                dirArray[dirArray.Length-1], txtProyecto.Text.Replace(" ", ""));
        }

        /// <summary>
        /// Salir de la aplicación
        /// </summary>
        private void miSalir_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Selección del directorio de entrada
        /// </summary>
        private void btnOrigen_Click(object sender, System.EventArgs e)
        {
            if (fbDialogo.ShowDialog() == DialogResult.OK)
            {
                pathInput = fbDialogo.SelectedPath;
                lblOrigen.Text = pathInput;
                // The list is rebuilt from the .txt files directly in the chosen folder.
                // Cancelling the dialog leaves the previous folder and index as they were.
                cmbIndex.Items.Clear();

                string[] indices = Directory.GetFiles(pathInput, "*.txt");
                foreach (string indice in indices)
                {
                    cmbIndex.Items.Add(Path.GetFileNameWithoutExtension(indice));
                }

                // Setting SelectedIndex raises cmbIndex_SelectedIndexChanged, which sets indexFile
                // to the first entry.
                if (cmbIndex.Items.Count > 0)
                    cmbIndex.SelectedIndex = 0;

                // With no .txt files, indexFile is cleared, so a choice from an earlier folder
                // does not carry over.
                if (indices.Length == 0)
                {
                    cmbIndex.Items.Clear();
                    indexFile = "";
                }
            }
        }

        /// <summary>
        /// Selección del directorio de salida
        /// </summary>
        private void btnDestino_Click(object sender, System.EventArgs e)
        {
            // Ajustar los nombres de archivo según método
            if (rbDoc2Chm.Checked)
            {
                // The filter follows the mode selected at this moment. Only the extension-free
                // name is kept, and btnConvertir_Click adds the extension for the mode active at
                // conversion time.
                sfDialogo.Filter = "Archivo CHM de Microsoft Html WorkShop  (*.chm)|*.chm";
                sfDialogo.FileName = "*.chm";
            }
            else
            {
                sfDialogo.Filter = "Archivo DOC de Microsoft Word  (*.doc)|*.doc";
                sfDialogo.FileName = "*.doc";
            }

            if (sfDialogo.ShowDialog() == DialogResult.OK)
            {
                string fileName = Path.GetFileName(sfDialogo.FileName);
                // Example: C:\out\help.chm gives pathOutput "C:\out\" (trailing backslash kept)
                // and project name "help".
                pathOutput = sfDialogo.FileName.Replace(fileName, "");
                lblDestino.Text = pathOutput;
                txtProyecto.Text = Path.GetFileNameWithoutExtension(fileName);
            }
        }

        /// <summary>
        /// Ejecutado al finalizar la compilación del archivo CHM
        /// </summary>
        private void CHM_Compiled(object sender, System.EventArgs e)
        {
            // Exited llega en otro hilo y Mono solo atiende las ventanas desde el hilo del formulario.
            if (this.InvokeRequired)
            {
                // The call is repeated on the form's thread, and return stops the rest from
                // running a second time on the calling thread.
                this.Invoke(new EventHandler(CHM_Compiled), sender, e);
                return;
            }
            // Mover el archivo .chm a su lugar de destino
            string origen = pathTemp + "\\" + txtProyecto.Text.Replace(" ", "") + ".chm";
            // If the compiled file is missing, the form is restored and the failure reported.
            if (File.Exists(origen))
            {
                // The source name has its spaces removed but the destination keeps them: "My Help"
                // moves Temp\MyHelp.chm to My Help.chm. The move must happen before RestoreApp,
                // which may delete pathTemp.
                File.Move(origen, pathOutput + "\\" + txtProyecto.Text + ".chm");
                RestoreApp();
                MessageBox.Show("Conversión realizada!");
            }
            else
            {
                RestoreApp();
                MessageBox.Show("Operación no realizada!.\nEl compilador no generó " + origen);
            }
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// Puts the form back in its idle state after success or failure. pathTemp keeps the value
        /// from the last help-file run; it is empty if there was none, in which case
        /// Directory.Exists is false and nothing is deleted.
        /// </summary>
        private void RestoreApp()
        {
            procesando = false;
            btnConvertir.Enabled = true;
            lblProgreso.Text = "";
            this.Cursor = Cursors.Default;

            // chkTemporal is disabled in Docs2Doc mode, but its Checked value still decides this.
            if (Directory.Exists(pathTemp) && chkTemporal.Checked)
                Directory.Delete(pathTemp, true);
        }
        #endregion

        #region Eventos de formulario
        private void frmPrincipal_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (procesando)
            {
                MessageBox.Show("Debe esperar a que finalice la operación en curso");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Inicialización del formulario
        /// </summary>
        private void frmPrincipal_Load(object sender, System.EventArgs e)
        {
            // Mostrar formulario
            this.Show();
            // DoEvents lets the window paint before the registry and file work below.
            Application.DoEvents();

            // Buscar el compilador de archivos de ayuda
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"Applications\hhw.exe\shell\open\command", false);
            // Sin valor por defecto la clave no sirve y se sigue como si no existiera.
            string comando = "";
            if (key != null)
            {
                // GetValue("") reads the key's default value, and Convert.ToString turns a missing
                // value (null) into "".
                comando = Convert.ToString(key.GetValue(""));
                key.Close();
            }
            if (comando != "")
            {
                // The default value of the open command holds the executable path: element 1 of
                // the split on '"' when it is quoted, else the start of the value, whose folder is
                // the same.
                string[] partes = comando.Split('"');
                chmCompilerPath = partes.Length > 1 ? partes[1] : partes[0];
                // Example: a value like "C:\Tools\hhw.exe" "%1" splits to C:\Tools\hhw.exe at
                // index 1, leaving the folder C:\Tools.
                chmCompilerPath = Path.GetDirectoryName(chmCompilerPath);
            }
            else
            {
                // Leer la última ruta donde se encontró
                if (File.Exists(Application.StartupPath + "\\config.ini"))
                {
                    // Only the first line is read. BuscarCompiler appends to this file, so the
                    // oldest path written wins.
                    StreamReader sr = new StreamReader(Application.StartupPath + "\\config.ini");
                    chmCompilerPath = sr.ReadLine();
                    sr.Close();
                }

                if (chmCompilerPath == "")
                {
                    // The disk search runs off the form's thread, so the window stays responsive
                    // while it runs.
                    Thread thd = new Thread(new ThreadStart(BuscarCompiler));
                    thd.Start();
                }
            }
        }

        /// <summary>
        /// Busca el compilador de ayuda html
        /// </summary>
        private void BuscarCompiler()
        {
            // This is captured by both delegates below. The second one disposes the window created
            // in the first.
            frmBusqueda frm = null;
            // Mono solo atiende las ventanas desde el hilo del formulario principal: lo que toca
            // ventanas se ejecuta en él con BeginInvoke (Invoke, llamado mientras dura Load, se
            // ejecuta en este hilo) y solo la búsqueda en disco queda en este hilo.
            this.BeginInvoke((MethodInvoker)delegate
            {
                btnConvertir.Enabled = false;
                frm = new frmBusqueda();
                frm.TopMost = true;
                frm.Show();
                frm.Top = this.Top + (this.Height / 2) - (frm.Height / 2);
                frm.Left = this.Left + (this.Width / 2) - (frm.Width / 2);

                Application.DoEvents();
            });
            // An empty result is treated below as not found.
            chmCompilerPath = util.Find("hhw.exe");

            // Queued after the first BeginInvoke on the same form, so frm has already been created
            // when this runs.
            this.BeginInvoke((MethodInvoker)delegate
            {
                btnConvertir.Enabled = true;
                frm.Dispose();

                if (chmCompilerPath == "")
                {
                    MessageBox.Show("No se ha encontrado el compilador de Html Help WorkShop\nEsta característica será deshabilitada de la aplicación");
                    // Checking rbDoc2Doc raises rbDoc2Doc_CheckedChanged, which disables
                    // chkTemporal.
                    rbDoc2Chm.Enabled = false;
                    rbDoc2Doc.Checked = true;
                }
                else
                {
                    // The file is opened in append mode, and frmPrincipal_Load reads its first
                    // line on later starts.
                    StreamWriter sw = new StreamWriter(Application.StartupPath + "\\config.ini", true);
                    sw.WriteLine(chmCompilerPath);
                    sw.Close();
                }
            });
        }

        private void miAcercaDe_Click(object sender, System.EventArgs e)
        {
            frmAcercaDe frm = new frmAcercaDe();
            frm.ShowDialog(this);
        }

        private void miContenidos_Click(object sender, System.EventArgs e)
        {
            // The help file is expected next to the executable.
            Help.ShowHelp(new Control(), Application.StartupPath + "\\word2chm.chm", HelpNavigator.TableOfContents);
        }

        /// <summary>
        /// The Temp folder is used only by the help-file path, so the delete-temp option is
        /// meaningful only in that mode.
        /// </summary>
        private void rbDoc2Doc_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbDoc2Doc.Checked)
            {
                chkTemporal.Enabled = false;
            }
        }

        private void rbDoc2Chm_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbDoc2Chm.Checked)
            {
                chkTemporal.Enabled = true;
            }
        }
        #endregion

        private void cmbIndex_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Example: selecting "indice" sets indexFile to "indice.txt", a name without its
            // folder.
            indexFile = cmbIndex.Items[cmbIndex.SelectedIndex].ToString() + ".txt";
        }
    }
}
