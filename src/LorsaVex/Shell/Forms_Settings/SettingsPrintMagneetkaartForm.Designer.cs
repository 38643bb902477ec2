namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsPrintMagneetkaartForm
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
            this.labelLayout = new System.Windows.Forms.Label();
            this.comboBoxLayout = new System.Windows.Forms.ComboBox();
            this.buttonNieuweLayout = new System.Windows.Forms.Button();
            this.labelPrinter = new System.Windows.Forms.Label();
            this.comboBoxPrinter = new System.Windows.Forms.ComboBox();
            this.checkBoxShowButton = new System.Windows.Forms.CheckBox();
            this.dataGridViewWaarden = new System.Windows.Forms.DataGridView();
            this.columnNaam = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnWaarde = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewWaarden)).BeginInit();
            this.SuspendLayout();
            // 
            // labelLayout
            // 
            this.labelLayout.Location = new System.Drawing.Point(12, 15);
            this.labelLayout.Name = "labelLayout";
            this.labelLayout.Size = new System.Drawing.Size(60, 20);
            this.labelLayout.TabIndex = 0;
            this.labelLayout.Text = "Layout";
            // 
            // comboBoxLayout
            // 
            this.comboBoxLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLayout.Location = new System.Drawing.Point(78, 12);
            this.comboBoxLayout.Name = "comboBoxLayout";
            this.comboBoxLayout.Size = new System.Drawing.Size(180, 21);
            this.comboBoxLayout.TabIndex = 1;
            this.comboBoxLayout.SelectedIndexChanged += new System.EventHandler(this.comboBoxLayout_SelectedIndexChanged);
            // 
            // buttonNieuweLayout
            // 
            this.buttonNieuweLayout.Location = new System.Drawing.Point(264, 11);
            this.buttonNieuweLayout.Name = "buttonNieuweLayout";
            this.buttonNieuweLayout.Size = new System.Drawing.Size(108, 23);
            this.buttonNieuweLayout.TabIndex = 2;
            this.buttonNieuweLayout.Text = "Nieuwe layout";
            this.buttonNieuweLayout.UseVisualStyleBackColor = true;
            this.buttonNieuweLayout.Click += new System.EventHandler(this.buttonNieuweLayout_Click);
            // 
            // labelPrinter
            // 
            this.labelPrinter.Location = new System.Drawing.Point(12, 44);
            this.labelPrinter.Name = "labelPrinter";
            this.labelPrinter.Size = new System.Drawing.Size(60, 20);
            this.labelPrinter.TabIndex = 3;
            this.labelPrinter.Text = "Printer";
            // 
            // comboBoxPrinter
            // 
            this.comboBoxPrinter.Location = new System.Drawing.Point(78, 41);
            this.comboBoxPrinter.Name = "comboBoxPrinter";
            this.comboBoxPrinter.Size = new System.Drawing.Size(294, 21);
            this.comboBoxPrinter.TabIndex = 4;
            // 
            // checkBoxShowButton
            // 
            this.checkBoxShowButton.Location = new System.Drawing.Point(78, 68);
            this.checkBoxShowButton.Name = "checkBoxShowButton";
            this.checkBoxShowButton.Size = new System.Drawing.Size(294, 20);
            this.checkBoxShowButton.TabIndex = 5;
            this.checkBoxShowButton.Text = "Knop tonen";
            this.checkBoxShowButton.UseVisualStyleBackColor = true;
            // 
            // dataGridViewWaarden
            // 
            this.dataGridViewWaarden.AllowUserToAddRows = false;
            this.dataGridViewWaarden.AllowUserToDeleteRows = false;
            this.dataGridViewWaarden.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewWaarden.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnNaam,
            this.columnWaarde});
            this.dataGridViewWaarden.Location = new System.Drawing.Point(12, 94);
            this.dataGridViewWaarden.Name = "dataGridViewWaarden";
            this.dataGridViewWaarden.RowHeadersVisible = false;
            this.dataGridViewWaarden.Size = new System.Drawing.Size(360, 400);
            this.dataGridViewWaarden.TabIndex = 6;
            // 
            // columnNaam
            // 
            this.columnNaam.HeaderText = "Naam";
            this.columnNaam.Name = "columnNaam";
            this.columnNaam.ReadOnly = true;
            this.columnNaam.Width = 140;
            // 
            // columnWaarde
            // 
            this.columnWaarde.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnWaarde.HeaderText = "Waarde";
            this.columnWaarde.Name = "columnWaarde";
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpslaan.Location = new System.Drawing.Point(216, 502);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 7;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAnnuleren.Location = new System.Drawing.Point(297, 502);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 8;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsPrintMagneetkaartForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(384, 537);
            this.Controls.Add(this.labelLayout);
            this.Controls.Add(this.comboBoxLayout);
            this.Controls.Add(this.buttonNieuweLayout);
            this.Controls.Add(this.labelPrinter);
            this.Controls.Add(this.comboBoxPrinter);
            this.Controls.Add(this.checkBoxShowButton);
            this.Controls.Add(this.dataGridViewWaarden);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.Name = "SettingsPrintMagneetkaartForm";
            this.Text = "Instellingen magneetkaartprinter";
            this.Load += new System.EventHandler(this.SettingsPrintMagneetkaartForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewWaarden)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelLayout;
        private System.Windows.Forms.ComboBox comboBoxLayout;
        private System.Windows.Forms.Button buttonNieuweLayout;
        private System.Windows.Forms.Label labelPrinter;
        private System.Windows.Forms.ComboBox comboBoxPrinter;
        private System.Windows.Forms.CheckBox checkBoxShowButton;
        private System.Windows.Forms.DataGridView dataGridViewWaarden;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnNaam;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnWaarde;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
