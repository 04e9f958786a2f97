/*
 * Empty Windows Forms dialog: the designer method only sets font-based autoscaling, a 392×290
 * client size and the form name, and the component container is disposed along with the form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quavovan.CSharp.SQLStudio.Connection
{
    public class ConnectionCreateDlg : Form
    {
        private System.ComponentModel.IContainer components = null;

        public ConnectionCreateDlg()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ConnectionCreateDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 290);
            this.Name = "ConnectionCreateDlg";
            this.ResumeLayout(false);
        }
    }
}
