/*
 * A small panel that converts input text. The chosen method formats it, either by parsing a double
 * and applying a format or by passing the input to string.Format. Errors are written to the output
 * box instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quavovan.CSharp.CommonUI
{
    public class TypeConvertControl : UserControl
    {
        private Label m_labelInput;
        private TextBox m_tBoxInput;
        private Label label2;
        private TextBox m_tBoxFormat;
        private ComboBox m_comboBoxType;
        private Label label3;
        private Label label4;
        private TextBox m_tBoxOutput;
        private Button m_btnConvert;
        private System.ComponentModel.IContainer components = null;
        public TypeConvertControl()
        {
            InitializeComponent();
        }

        private void m_btnConvert_Click(object sender, EventArgs e)
        {
            try
            {
                // Index 0 with input "3.14159" and format "0.00" gives "3.14". Index 1 with format
                // "[{0}]" gives "[3.14159]". Any other index leaves the output unchanged.
                if (m_comboBoxType.SelectedIndex == 0)
                {
                    m_tBoxOutput.Text = double.Parse(m_tBoxInput.Text).ToString(m_tBoxFormat.Text);
                }
                else if (m_comboBoxType.SelectedIndex == 1)
                {
                    m_tBoxOutput.Text = string.Format(m_tBoxFormat.Text, m_tBoxInput.Text);
                }
            }
            catch (Exception ex)
            {
                // A failed parse or a bad format string shows its message here.
                m_tBoxOutput.Text = ex.Message;
            }
            m_tBoxInput.Focus();
        }

        private void TypeConvertControl_Load(object sender, EventArgs e)
        {
            // Without this, the combo box starts with no selection, and the convert click would do
            // nothing.
            m_comboBoxType.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_labelInput = new System.Windows.Forms.Label();
            this.m_tBoxInput = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_tBoxFormat = new System.Windows.Forms.TextBox();
            this.m_comboBoxType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_tBoxOutput = new System.Windows.Forms.TextBox();
            this.m_btnConvert = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // m_labelInput
            //
            this.m_labelInput.AutoSize = true;
            this.m_labelInput.Location = new System.Drawing.Point(30, 29);
            this.m_labelInput.Name = "m_labelInput";
            this.m_labelInput.Size = new System.Drawing.Size(35, 12);
            this.m_labelInput.TabIndex = 0;
            this.m_labelInput.Text = "input";
            //
            // m_tBoxInput
            //
            this.m_tBoxInput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tBoxInput.Location = new System.Drawing.Point(71, 26);
            this.m_tBoxInput.Name = "m_tBoxInput";
            this.m_tBoxInput.Size = new System.Drawing.Size(192, 21);
            this.m_tBoxInput.TabIndex = 1;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "format";
            //
            // m_tBoxFormat
            //
            this.m_tBoxFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tBoxFormat.Location = new System.Drawing.Point(71, 57);
            this.m_tBoxFormat.Name = "m_tBoxFormat";
            this.m_tBoxFormat.Size = new System.Drawing.Size(192, 21);
            this.m_tBoxFormat.TabIndex = 3;
            //
            // m_comboBoxType
            //
            this.m_comboBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxType.FormattingEnabled = true;
            this.m_comboBoxType.Items.AddRange(new object[] {
            "double.Parse(input).ToString(format)",
            "string.Format(format, input)"});
            this.m_comboBoxType.Location = new System.Drawing.Point(71, 84);
            this.m_comboBoxType.Name = "m_comboBoxType";
            this.m_comboBoxType.Size = new System.Drawing.Size(192, 20);
            this.m_comboBoxType.TabIndex = 4;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(24, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "method";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(24, 151);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 12);
            this.label4.TabIndex = 5;
            this.label4.Text = "output";
            //
            // m_tBoxOutput
            //
            this.m_tBoxOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tBoxOutput.Location = new System.Drawing.Point(71, 148);
            this.m_tBoxOutput.Multiline = true;
            this.m_tBoxOutput.Name = "m_tBoxOutput";
            this.m_tBoxOutput.Size = new System.Drawing.Size(192, 166);
            this.m_tBoxOutput.TabIndex = 6;
            this.m_tBoxOutput.WordWrap = false;
            //
            // m_btnConvert
            //
            this.m_btnConvert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnConvert.Location = new System.Drawing.Point(188, 110);
            this.m_btnConvert.Name = "m_btnConvert";
            this.m_btnConvert.Size = new System.Drawing.Size(75, 23);
            this.m_btnConvert.TabIndex = 7;
            this.m_btnConvert.Text = "&convert";
            this.m_btnConvert.UseVisualStyleBackColor = true;
            this.m_btnConvert.Click += new System.EventHandler(this.m_btnConvert_Click);
            //
            // TypeConvertControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnConvert);
            this.Controls.Add(this.m_tBoxOutput);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_comboBoxType);
            this.Controls.Add(this.m_tBoxFormat);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_tBoxInput);
            this.Controls.Add(this.m_labelInput);
            this.Name = "TypeConvertControl";
            this.Size = new System.Drawing.Size(277, 317);
            this.Load += new System.EventHandler(this.TypeConvertControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
