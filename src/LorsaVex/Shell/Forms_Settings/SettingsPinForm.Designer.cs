namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsPinForm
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
            this.checkBoxPresent = new System.Windows.Forms.CheckBox();
            this.labelComport = new System.Windows.Forms.Label();
            this.textBoxComport = new System.Windows.Forms.TextBox();
            this.labelTimeOut = new System.Windows.Forms.Label();
            this.numericUpDownTimeOut = new System.Windows.Forms.NumericUpDown();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeOut)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxPresent
            // 
            this.checkBoxPresent.Location = new System.Drawing.Point(12, 12);
            this.checkBoxPresent.Name = "checkBoxPresent";
            this.checkBoxPresent.Size = new System.Drawing.Size(260, 20);
            this.checkBoxPresent.TabIndex = 0;
            this.checkBoxPresent.Text = "Pinautomaat aanwezig";
            this.checkBoxPresent.UseVisualStyleBackColor = true;
            // 
            // labelComport
            // 
            this.labelComport.Location = new System.Drawing.Point(12, 44);
            this.labelComport.Name = "labelComport";
            this.labelComport.Size = new System.Drawing.Size(110, 20);
            this.labelComport.TabIndex = 1;
            this.labelComport.Text = "Poort";
            // 
            // textBoxComport
            // 
            this.textBoxComport.Location = new System.Drawing.Point(128, 41);
            this.textBoxComport.Name = "textBoxComport";
            this.textBoxComport.Size = new System.Drawing.Size(144, 20);
            this.textBoxComport.TabIndex = 2;
            // 
            // labelTimeOut
            // 
            this.labelTimeOut.Location = new System.Drawing.Point(12, 73);
            this.labelTimeOut.Name = "labelTimeOut";
            this.labelTimeOut.Size = new System.Drawing.Size(110, 20);
            this.labelTimeOut.TabIndex = 3;
            this.labelTimeOut.Text = "Time-out (sec.)";
            // 
            // numericUpDownTimeOut
            // 
            this.numericUpDownTimeOut.Location = new System.Drawing.Point(128, 70);
            this.numericUpDownTimeOut.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.numericUpDownTimeOut.Name = "numericUpDownTimeOut";
            this.numericUpDownTimeOut.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownTimeOut.TabIndex = 4;
            this.numericUpDownTimeOut.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Location = new System.Drawing.Point(116, 106);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 5;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Location = new System.Drawing.Point(197, 106);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 6;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsPinForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(284, 141);
            this.Controls.Add(this.checkBoxPresent);
            this.Controls.Add(this.labelComport);
            this.Controls.Add(this.textBoxComport);
            this.Controls.Add(this.labelTimeOut);
            this.Controls.Add(this.numericUpDownTimeOut);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsPinForm";
            this.Text = "Instellingen pinautomaat";
            this.Load += new System.EventHandler(this.SettingsPinForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeOut)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxPresent;
        private System.Windows.Forms.Label labelComport;
        private System.Windows.Forms.TextBox textBoxComport;
        private System.Windows.Forms.Label labelTimeOut;
        private System.Windows.Forms.NumericUpDown numericUpDownTimeOut;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
