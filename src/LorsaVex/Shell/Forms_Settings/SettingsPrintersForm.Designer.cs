namespace LorsaVex.Shell.Forms_Settings
{
    partial class SettingsPrintersForm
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
            this.labelPrinter = new System.Windows.Forms.Label();
            this.comboBoxPrinter = new System.Windows.Forms.ComboBox();
            this.labelPaperName = new System.Windows.Forms.Label();
            this.textBoxPaperName = new System.Windows.Forms.TextBox();
            this.labelPaperWidth = new System.Windows.Forms.Label();
            this.numericUpDownPaperWidth = new System.Windows.Forms.NumericUpDown();
            this.labelPaperHeight = new System.Windows.Forms.Label();
            this.numericUpDownPaperHeight = new System.Windows.Forms.NumericUpDown();
            this.buttonOpslaan = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPaperWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPaperHeight)).BeginInit();
            this.SuspendLayout();
            // 
            // labelPrinter
            // 
            this.labelPrinter.Location = new System.Drawing.Point(12, 15);
            this.labelPrinter.Name = "labelPrinter";
            this.labelPrinter.Size = new System.Drawing.Size(130, 20);
            this.labelPrinter.TabIndex = 0;
            this.labelPrinter.Text = "Bonprinter";
            // 
            // comboBoxPrinter
            // 
            this.comboBoxPrinter.Location = new System.Drawing.Point(148, 12);
            this.comboBoxPrinter.Name = "comboBoxPrinter";
            this.comboBoxPrinter.Size = new System.Drawing.Size(224, 21);
            this.comboBoxPrinter.TabIndex = 1;
            // 
            // labelPaperName
            // 
            this.labelPaperName.Location = new System.Drawing.Point(12, 44);
            this.labelPaperName.Name = "labelPaperName";
            this.labelPaperName.Size = new System.Drawing.Size(130, 20);
            this.labelPaperName.TabIndex = 2;
            this.labelPaperName.Text = "Papiernaam";
            // 
            // textBoxPaperName
            // 
            this.textBoxPaperName.Location = new System.Drawing.Point(148, 41);
            this.textBoxPaperName.Name = "textBoxPaperName";
            this.textBoxPaperName.Size = new System.Drawing.Size(224, 20);
            this.textBoxPaperName.TabIndex = 3;
            // 
            // labelPaperWidth
            // 
            this.labelPaperWidth.Location = new System.Drawing.Point(12, 72);
            this.labelPaperWidth.Name = "labelPaperWidth";
            this.labelPaperWidth.Size = new System.Drawing.Size(130, 20);
            this.labelPaperWidth.TabIndex = 4;
            this.labelPaperWidth.Text = "Breedte (1/100 inch)";
            // 
            // numericUpDownPaperWidth
            // 
            this.numericUpDownPaperWidth.Location = new System.Drawing.Point(148, 69);
            this.numericUpDownPaperWidth.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownPaperWidth.Name = "numericUpDownPaperWidth";
            this.numericUpDownPaperWidth.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownPaperWidth.TabIndex = 5;
            // 
            // labelPaperHeight
            // 
            this.labelPaperHeight.Location = new System.Drawing.Point(12, 100);
            this.labelPaperHeight.Name = "labelPaperHeight";
            this.labelPaperHeight.Size = new System.Drawing.Size(130, 20);
            this.labelPaperHeight.TabIndex = 6;
            this.labelPaperHeight.Text = "Hoogte (1/100 inch)";
            // 
            // numericUpDownPaperHeight
            // 
            this.numericUpDownPaperHeight.Location = new System.Drawing.Point(148, 97);
            this.numericUpDownPaperHeight.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownPaperHeight.Name = "numericUpDownPaperHeight";
            this.numericUpDownPaperHeight.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownPaperHeight.TabIndex = 7;
            // 
            // buttonOpslaan
            // 
            this.buttonOpslaan.Location = new System.Drawing.Point(216, 132);
            this.buttonOpslaan.Name = "buttonOpslaan";
            this.buttonOpslaan.Size = new System.Drawing.Size(75, 23);
            this.buttonOpslaan.TabIndex = 8;
            this.buttonOpslaan.Text = "Opslaan";
            this.buttonOpslaan.UseVisualStyleBackColor = true;
            this.buttonOpslaan.Click += new System.EventHandler(this.buttonOpslaan_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.Location = new System.Drawing.Point(297, 132);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 9;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // SettingsPrintersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(384, 167);
            this.Controls.Add(this.labelPrinter);
            this.Controls.Add(this.comboBoxPrinter);
            this.Controls.Add(this.labelPaperName);
            this.Controls.Add(this.textBoxPaperName);
            this.Controls.Add(this.labelPaperWidth);
            this.Controls.Add(this.numericUpDownPaperWidth);
            this.Controls.Add(this.labelPaperHeight);
            this.Controls.Add(this.numericUpDownPaperHeight);
            this.Controls.Add(this.buttonOpslaan);
            this.Controls.Add(this.buttonAnnuleren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsPrintersForm";
            this.Text = "Instellingen printers";
            this.Load += new System.EventHandler(this.SettingsPrintersForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPaperWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPaperHeight)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelPrinter;
        private System.Windows.Forms.ComboBox comboBoxPrinter;
        private System.Windows.Forms.Label labelPaperName;
        private System.Windows.Forms.TextBox textBoxPaperName;
        private System.Windows.Forms.Label labelPaperWidth;
        private System.Windows.Forms.NumericUpDown numericUpDownPaperWidth;
        private System.Windows.Forms.Label labelPaperHeight;
        private System.Windows.Forms.NumericUpDown numericUpDownPaperHeight;
        private System.Windows.Forms.Button buttonOpslaan;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
