namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsTourniquetForm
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
            this.dataGridViewTourniquets = new System.Windows.Forms.DataGridView();
            this.columnComport = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnIsUSB = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.columnSignalLength = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnCheckOpen = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTourniquets)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewTourniquets
            // 
            this.dataGridViewTourniquets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewTourniquets.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnComport,
            this.columnDescription,
            this.columnIsUSB,
            this.columnSignalLength,
            this.columnCheckOpen});
            this.dataGridViewTourniquets.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewTourniquets.Name = "dataGridViewTourniquets";
            this.dataGridViewTourniquets.RowHeadersWidth = 24;
            this.dataGridViewTourniquets.Size = new System.Drawing.Size(560, 220);
            this.dataGridViewTourniquets.TabIndex = 0;
            this.dataGridViewTourniquets.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridViewTourniquets_DefaultValuesNeeded);
            // 
            // columnComport
            // 
            this.columnComport.DataPropertyName = "Comport";
            this.columnComport.HeaderText = "Poort";
            this.columnComport.Name = "columnComport";
            this.columnComport.Width = 80;
            // 
            // columnDescription
            // 
            this.columnDescription.DataPropertyName = "Description";
            this.columnDescription.HeaderText = "Omschrijving";
            this.columnDescription.Name = "columnDescription";
            this.columnDescription.Width = 200;
            // 
            // columnIsUSB
            // 
            this.columnIsUSB.DataPropertyName = "IsUSB";
            this.columnIsUSB.HeaderText = "USB";
            this.columnIsUSB.Name = "columnIsUSB";
            this.columnIsUSB.Width = 45;
            // 
            // columnSignalLength
            // 
            this.columnSignalLength.DataPropertyName = "SignalLength";
            this.columnSignalLength.HeaderText = "Signaal (sec.)";
            this.columnSignalLength.Name = "columnSignalLength";
            this.columnSignalLength.Width = 90;
            // 
            // columnCheckOpen
            // 
            this.columnCheckOpen.DataPropertyName = "CheckOpen";
            this.columnCheckOpen.HeaderText = "Controle open";
            this.columnCheckOpen.Name = "columnCheckOpen";
            this.columnCheckOpen.Width = 90;
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpslaan.Location = new System.Drawing.Point(416, 240);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 1;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAnnuleren.Location = new System.Drawing.Point(497, 240);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 2;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsTourniquetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(584, 275);
            this.Controls.Add(this.dataGridViewTourniquets);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.Name = "SettingsTourniquetForm";
            this.Text = "Instellingen tourniquets";
            this.Load += new System.EventHandler(this.SettingsTourniquetForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTourniquets)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewTourniquets;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnComport;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnDescription;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnIsUSB;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnSignalLength;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnCheckOpen;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
