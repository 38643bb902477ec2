namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsDevicesForm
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
            this.dataGridViewReaders = new System.Windows.Forms.DataGridView();
            this.columnType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.columnComport = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnBaudrate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnParity = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.columnDatabits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnStopbits = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.columnCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnTextOnButton = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnControleBalie = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.columnControleKassa = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.columnControleToekennen = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.columnVingerscanner = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnTourniquet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pictureBoxVinger = new System.Windows.Forms.PictureBox();
            this.labelVinger = new System.Windows.Forms.Label();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReaders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVinger)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewReaders
            // 
            this.dataGridViewReaders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewReaders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnType,
            this.columnComport,
            this.columnBaudrate,
            this.columnParity,
            this.columnDatabits,
            this.columnStopbits,
            this.columnCode,
            this.columnTextOnButton,
            this.columnControleBalie,
            this.columnControleKassa,
            this.columnControleToekennen,
            this.columnVingerscanner,
            this.columnTourniquet});
            this.dataGridViewReaders.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewReaders.Name = "dataGridViewReaders";
            this.dataGridViewReaders.RowHeadersWidth = 24;
            this.dataGridViewReaders.Size = new System.Drawing.Size(960, 300);
            this.dataGridViewReaders.TabIndex = 0;
            this.dataGridViewReaders.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridViewReaders_DefaultValuesNeeded);
            // 
            // columnType
            // 
            this.columnType.DataPropertyName = "Type";
            this.columnType.HeaderText = "Type";
            this.columnType.Items.AddRange(new object[] {
            "Magneet",
            "Rfid",
            "Sleutel",
            "Barcode",
            "Anders",
            "Vinger"});
            this.columnType.Name = "columnType";
            this.columnType.Width = 90;
            // 
            // columnComport
            // 
            this.columnComport.DataPropertyName = "Comport";
            this.columnComport.HeaderText = "Poort";
            this.columnComport.Name = "columnComport";
            this.columnComport.Width = 70;
            // 
            // columnBaudrate
            // 
            this.columnBaudrate.DataPropertyName = "Baudrate";
            this.columnBaudrate.HeaderText = "Baudrate";
            this.columnBaudrate.Name = "columnBaudrate";
            this.columnBaudrate.Width = 65;
            // 
            // columnParity
            // 
            this.columnParity.DataPropertyName = "Parity";
            this.columnParity.HeaderText = "Pariteit";
            this.columnParity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Odd",
            "Mark",
            "Space"});
            this.columnParity.Name = "columnParity";
            this.columnParity.Width = 65;
            // 
            // columnDatabits
            // 
            this.columnDatabits.DataPropertyName = "Databits";
            this.columnDatabits.HeaderText = "Databits";
            this.columnDatabits.Name = "columnDatabits";
            this.columnDatabits.Width = 55;
            // 
            // columnStopbits
            // 
            this.columnStopbits.DataPropertyName = "Stopbits";
            this.columnStopbits.HeaderText = "Stopbits";
            this.columnStopbits.Items.AddRange(new object[] {
            "0",
            "1",
            "1.5",
            "2"});
            this.columnStopbits.Name = "columnStopbits";
            this.columnStopbits.Width = 55;
            // 
            // columnCode
            // 
            this.columnCode.DataPropertyName = "Code";
            this.columnCode.HeaderText = "Code";
            this.columnCode.Name = "columnCode";
            this.columnCode.Width = 60;
            // 
            // columnTextOnButton
            // 
            this.columnTextOnButton.DataPropertyName = "TextOnButton";
            this.columnTextOnButton.HeaderText = "Tekst op knop";
            this.columnTextOnButton.Name = "columnTextOnButton";
            this.columnTextOnButton.Width = 100;
            // 
            // columnControleBalie
            // 
            this.columnControleBalie.DataPropertyName = "ControleBalie";
            this.columnControleBalie.HeaderText = "Balie";
            this.columnControleBalie.Name = "columnControleBalie";
            this.columnControleBalie.Width = 45;
            // 
            // columnControleKassa
            // 
            this.columnControleKassa.DataPropertyName = "ControleKassa";
            this.columnControleKassa.HeaderText = "Kassa";
            this.columnControleKassa.Name = "columnControleKassa";
            this.columnControleKassa.Width = 45;
            // 
            // columnControleToekennen
            // 
            this.columnControleToekennen.DataPropertyName = "ControleToekennen";
            this.columnControleToekennen.HeaderText = "Toekennen";
            this.columnControleToekennen.Name = "columnControleToekennen";
            this.columnControleToekennen.Width = 70;
            // 
            // columnVingerscanner
            // 
            this.columnVingerscanner.DataPropertyName = "Vingerscanner";
            this.columnVingerscanner.HeaderText = "Vingerscanner";
            this.columnVingerscanner.Name = "columnVingerscanner";
            this.columnVingerscanner.ReadOnly = true;
            this.columnVingerscanner.Width = 95;
            // 
            // columnTourniquet
            // 
            this.columnTourniquet.DataPropertyName = "Tourniquet";
            this.columnTourniquet.HeaderText = "Tourniquet";
            this.columnTourniquet.Name = "columnTourniquet";
            this.columnTourniquet.Visible = false;
            this.columnTourniquet.Width = 75;
            // 
            // pictureBoxVinger
            // 
            this.pictureBoxVinger.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBoxVinger.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxVinger.Location = new System.Drawing.Point(12, 318);
            this.pictureBoxVinger.Name = "pictureBoxVinger";
            this.pictureBoxVinger.Size = new System.Drawing.Size(100, 120);
            this.pictureBoxVinger.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxVinger.TabIndex = 1;
            this.pictureBoxVinger.TabStop = false;
            // 
            // labelVinger
            // 
            this.labelVinger.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelVinger.Location = new System.Drawing.Point(118, 318);
            this.labelVinger.Name = "labelVinger";
            this.labelVinger.Size = new System.Drawing.Size(420, 40);
            this.labelVinger.TabIndex = 2;
            this.labelVinger.Text = "Kies een lezer van het type Vinger en leg een vinger op de vingerscanner om die scanner aan de lezer te koppelen.";
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpslaan.Location = new System.Drawing.Point(816, 415);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 3;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAnnuleren.Location = new System.Drawing.Point(897, 415);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 4;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsDevicesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(984, 450);
            this.Controls.Add(this.dataGridViewReaders);
            this.Controls.Add(this.pictureBoxVinger);
            this.Controls.Add(this.labelVinger);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.Name = "SettingsDevicesForm";
            this.Text = "Instellingen lezers";
            this.Load += new System.EventHandler(this.SettingsDevicesForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReaders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVinger)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewReaders;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnType;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnComport;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnBaudrate;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnParity;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnDatabits;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnStopbits;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnTextOnButton;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnControleBalie;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnControleKassa;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnControleToekennen;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnVingerscanner;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnTourniquet;
        private System.Windows.Forms.PictureBox pictureBoxVinger;
        private System.Windows.Forms.Label labelVinger;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
