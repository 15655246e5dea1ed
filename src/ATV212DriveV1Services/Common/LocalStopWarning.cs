/*
 * Fixed local-stop notice built from Windows Forms controls: an information icon and two labels on
 * a 305 by 185 dialog, with the dialog style set to Continue.
 */
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace ATV212DriveV1Services.Common
{
    /// <summary>
    /// class to avoid circular dependencies between DD.altivar212.Display and toolbox
    /// </summary>
    public class LocalStopWarning : PSDialogBoxStandard
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// construct default
        /// </summary>
        public LocalStopWarning()
        {
            InitializeComponent();
            // Set after the controls are built; the label texts are fixed in the layout code and
            // are not read from resources.
            this.DialogBoxStyle = DialogBoxStyle.Continue;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::ATV212DriveV1Services.Properties.Resources.Information;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Location = new System.Drawing.Point(35, 34);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(34, 34);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(75, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "ATTENTION";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(78, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 39);
            this.label2.TabIndex = 3;
            this.label2.Text = "There is a local stop  in the device\r\n\r\nActivate LI1 to run motor";
            // 
            // LocalStopWarning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Name = "LocalStopWarning";
            this.PSBackColor.AttributeName = " ";
            this.PSBackColor.AttributeType = " ";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.PSVisible.AttributeName = " ";
            this.PSVisible.AttributeType = " ";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.PSWidgetIdentifer.AttributeName = " ";
            this.PSWidgetIdentifer.AttributeType = " ";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.Size = new System.Drawing.Size(305, 185);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
