/*
 * Shows a fixed-size about dialog with the program name, a one-line description and the version
 * read at run time; its Aceptar button closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HelpBuilder
{
    /// <summary>
    /// Acerca de la aplicación
    /// </summary>
	public class frmAcercaDe : System.Windows.Forms.Form
	{
        public frmAcercaDe()
        {
            InitializeComponent();
            // The designer leaves lblVersion without text, so this line is the only source of the
            // version shown.
            lblVersion.Text = "Versión " + Application.ProductVersion;
        }

        #region Componentes
		private System.Windows.Forms.Label lblNombre;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblDescripcion;
		private System.Windows.Forms.Button btnAceptar;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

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
		/// btnAceptar carries DialogResult.OK and is the AcceptButton, so a click or Enter closes a
		/// modal ShowDialog with OK.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblNombre = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblDescripcion = new System.Windows.Forms.Label();
            this.btnAceptar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblNombre
            // 
            this.lblNombre.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblNombre.Location = new System.Drawing.Point(8, 8);
            this.lblNombre.Name = "lblNombre";
            this.lblNombre.Size = new System.Drawing.Size(272, 24);
            this.lblNombre.TabIndex = 0;
            this.lblNombre.Text = "WordToCHM";
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(8, 40);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(272, 16);
            this.lblVersion.TabIndex = 1;
            // 
            // lblDescripcion
            // 
            this.lblDescripcion.Location = new System.Drawing.Point(8, 64);
            this.lblDescripcion.Name = "lblDescripcion";
            this.lblDescripcion.Size = new System.Drawing.Size(272, 32);
            this.lblDescripcion.TabIndex = 2;
            this.lblDescripcion.Text = "Convierte documentos Word en un archivo de ayuda CHM o en un único documento.";
            // 
            // btnAceptar
            // 
            this.btnAceptar.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAceptar.Location = new System.Drawing.Point(208, 104);
            this.btnAceptar.Name = "btnAceptar";
            this.btnAceptar.Size = new System.Drawing.Size(72, 23);
            this.btnAceptar.TabIndex = 3;
            this.btnAceptar.Text = "Aceptar";
            // 
            // frmAcercaDe
            // 
            this.AcceptButton = this.btnAceptar;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(288, 136);
            this.Controls.Add(this.btnAceptar);
            this.Controls.Add(this.lblDescripcion);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblNombre);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAcercaDe";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Acerca de WordToCHM";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
