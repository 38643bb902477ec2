namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsCashdrawerForm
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
            this.checkBoxOpenByPayment = new System.Windows.Forms.CheckBox();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxPresent
            // 
            this.checkBoxPresent.Location = new System.Drawing.Point(12, 12);
            this.checkBoxPresent.Name = "checkBoxPresent";
            this.checkBoxPresent.Size = new System.Drawing.Size(260, 20);
            this.checkBoxPresent.TabIndex = 0;
            this.checkBoxPresent.Text = "Kassalade aanwezig";
            this.checkBoxPresent.UseVisualStyleBackColor = true;
            // 
            // checkBoxOpenByPayment
            // 
            this.checkBoxOpenByPayment.Location = new System.Drawing.Point(12, 38);
            this.checkBoxOpenByPayment.Name = "checkBoxOpenByPayment";
            this.checkBoxOpenByPayment.Size = new System.Drawing.Size(260, 20);
            this.checkBoxOpenByPayment.TabIndex = 1;
            this.checkBoxOpenByPayment.Text = "Kassalade openen bij elke betaling";
            this.checkBoxOpenByPayment.UseVisualStyleBackColor = true;
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Location = new System.Drawing.Point(116, 72);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 2;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Location = new System.Drawing.Point(197, 72);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 3;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsCashdrawerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(284, 107);
            this.Controls.Add(this.checkBoxPresent);
            this.Controls.Add(this.checkBoxOpenByPayment);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsCashdrawerForm";
            this.Text = "Instellingen kassalade";
            this.Load += new System.EventHandler(this.SettingsCashdrawerForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxPresent;
        private System.Windows.Forms.CheckBox checkBoxOpenByPayment;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
