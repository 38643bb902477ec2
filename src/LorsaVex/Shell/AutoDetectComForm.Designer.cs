namespace LorsaVex.Shell
{
    partial class AutoDetectComForm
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
            this.labelTekst = new System.Windows.Forms.Label();
            this.pictureBoxVinger = new System.Windows.Forms.PictureBox();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVinger)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTekst
            // 
            this.labelTekst.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.labelTekst.Location = new System.Drawing.Point(12, 12);
            this.labelTekst.Name = "labelTekst";
            this.labelTekst.Size = new System.Drawing.Size(230, 60);
            this.labelTekst.TabIndex = 0;
            this.labelTekst.Text = "Houd de kaart voor de kaartlezer...";
            // 
            // pictureBoxVinger
            // 
            this.pictureBoxVinger.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxVinger.Location = new System.Drawing.Point(248, 12);
            this.pictureBoxVinger.Name = "pictureBoxVinger";
            this.pictureBoxVinger.Size = new System.Drawing.Size(90, 110);
            this.pictureBoxVinger.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxVinger.TabIndex = 1;
            this.pictureBoxVinger.TabStop = false;
            this.pictureBoxVinger.Visible = false;
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAnnuleren.Location = new System.Drawing.Point(12, 99);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 2;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            this.buttonAnnuleren.Click += new System.EventHandler(this.buttonAnnuleren_Click);
            // 
            // AutoDetectComForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(350, 134);
            this.Controls.Add(this.labelTekst);
            this.Controls.Add(this.pictureBoxVinger);
            this.Controls.Add(this.buttonAnnuleren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AutoDetectComForm";
            this.ShowInTaskbar = false;
            this.Text = "LorsaVex";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVinger)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelTekst;
        private System.Windows.Forms.PictureBox pictureBoxVinger;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
