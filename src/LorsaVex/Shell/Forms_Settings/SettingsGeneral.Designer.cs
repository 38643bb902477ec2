namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsGeneral
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelHardwareId = new System.Windows.Forms.Label();
            this.textBoxHardwareId = new System.Windows.Forms.TextBox();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelHardwareId
            // 
            this.labelHardwareId.Location = new System.Drawing.Point(12, 15);
            this.labelHardwareId.Name = "labelHardwareId";
            this.labelHardwareId.Size = new System.Drawing.Size(80, 20);
            this.labelHardwareId.TabIndex = 0;
            this.labelHardwareId.Text = "HardwareId";
            // 
            // textBoxHardwareId
            // 
            this.textBoxHardwareId.Location = new System.Drawing.Point(98, 12);
            this.textBoxHardwareId.Name = "textBoxHardwareId";
            this.textBoxHardwareId.Size = new System.Drawing.Size(274, 20);
            this.textBoxHardwareId.TabIndex = 1;
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Location = new System.Drawing.Point(216, 46);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 2;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Location = new System.Drawing.Point(297, 46);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 3;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsGeneral
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(384, 81);
            this.Controls.Add(this.labelHardwareId);
            this.Controls.Add(this.textBoxHardwareId);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsGeneral";
            this.Text = "Instellingen algemeen";
            this.Load += new System.EventHandler(this.SettingsGeneral_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelHardwareId;
        private System.Windows.Forms.TextBox textBoxHardwareId;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
