/*
 * A small tool window with a single centred label, shown while the disks are searched for the Html
 * Help Workshop compiler; it does no work itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HelpBuilder
{
    /// <summary>
    /// Ventana que se muestra mientras se busca el compilador de ayuda html
    /// </summary>
	public class frmBusqueda : System.Windows.Forms.Form
	{
        public frmBusqueda()
        {
            InitializeComponent();
        }

        #region Componentes
		private System.Windows.Forms.Label lblBusqueda;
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
		/// ControlBox is false, so the window has no close button, and StartPosition is Manual, so
		/// whoever shows it must set its Location.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblBusqueda = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblBusqueda
            // 
            this.lblBusqueda.Location = new System.Drawing.Point(8, 8);
            this.lblBusqueda.Name = "lblBusqueda";
            this.lblBusqueda.Size = new System.Drawing.Size(272, 40);
            this.lblBusqueda.TabIndex = 0;
            this.lblBusqueda.Text = "Buscando el compilador de Html Help WorkShop...";
            this.lblBusqueda.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmBusqueda
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(288, 56);
            this.ControlBox = false;
            this.Controls.Add(this.lblBusqueda);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmBusqueda";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "WordToCHM";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
