namespace LorsaVex.Shell
{
    partial class CreatePhoto
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                webcam.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pictureBoxWebcam = new System.Windows.Forms.PictureBox();
            this.buttonFotoMaken = new System.Windows.Forms.Button();
            this.buttonAnnuleren = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWebcam)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxWebcam
            // 
            this.pictureBoxWebcam.BackColor = System.Drawing.Color.Black;
            this.pictureBoxWebcam.Location = new System.Drawing.Point(12, 12);
            this.pictureBoxWebcam.Name = "pictureBoxWebcam";
            this.pictureBoxWebcam.Size = new System.Drawing.Size(480, 360);
            this.pictureBoxWebcam.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxWebcam.TabIndex = 0;
            this.pictureBoxWebcam.TabStop = false;
            // 
            // buttonFotoMaken
            // 
            this.buttonFotoMaken.Location = new System.Drawing.Point(316, 380);
            this.buttonFotoMaken.Name = "buttonFotoMaken";
            this.buttonFotoMaken.Size = new System.Drawing.Size(95, 23);
            this.buttonFotoMaken.TabIndex = 1;
            this.buttonFotoMaken.Text = "Foto maken";
            this.buttonFotoMaken.UseVisualStyleBackColor = true;
            this.buttonFotoMaken.Click += new System.EventHandler(this.buttonFotoMaken_Click);
            // 
            // buttonAnnuleren
            // 
            this.buttonAnnuleren.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAnnuleren.Location = new System.Drawing.Point(417, 380);
            this.buttonAnnuleren.Name = "buttonAnnuleren";
            this.buttonAnnuleren.Size = new System.Drawing.Size(75, 23);
            this.buttonAnnuleren.TabIndex = 2;
            this.buttonAnnuleren.Text = "Annuleren";
            this.buttonAnnuleren.UseVisualStyleBackColor = true;
            // 
            // CreatePhoto
            // 
            this.AcceptButton = this.buttonFotoMaken;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnnuleren;
            this.ClientSize = new System.Drawing.Size(504, 415);
            this.Controls.Add(this.pictureBoxWebcam);
            this.Controls.Add(this.buttonFotoMaken);
            this.Controls.Add(this.buttonAnnuleren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreatePhoto";
            this.Text = "Foto maken";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CreatePhoto_FormClosing);
            this.Load += new System.EventHandler(this.CreatePhoto_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWebcam)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxWebcam;
        private System.Windows.Forms.Button buttonFotoMaken;
        private System.Windows.Forms.Button buttonAnnuleren;
    }
}
