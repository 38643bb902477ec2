using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Neurotec.DeviceManager;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell
{
    // Wacht tot er een kaart wordt aangeboden of een vinger gescand; MainForm sluit het scherm als dat gebeurt
    public partial class AutoDetectComForm : Form
    {
        private readonly List<string> vingerscanners;

        public AutoDetectComForm(bool autoDetect, bool vinger, List<string> vingerscanners = null, bool onlyCom = false)
        {
            InitializeComponent();
            this.vingerscanners = vingerscanners;
            if (vinger)
            {
                labelTekst.Text = "Plaats een vinger op de vingerscanner...";
                pictureBoxVinger.Visible = true;
            }
        }

        // Toont de gescande vinger, als die van een van de toegestane vingerscanners komt
        public void VingerScanner_ImageScanned(object sender, FPScannerImageScannedEventArgs ea)
        {
            if (vingerscanners != null && !vingerscanners.Contains(Functions.GetBrackets(((FPScanner)sender).Id))) return;
            Bitmap bitmap = ea.Image.ToBitmap();
            if (InvokeRequired)
            {
                Invoke(new Action(() => ToonVinger(bitmap)));
            }
            else
            {
                ToonVinger(bitmap);
            }
        }

        private void ToonVinger(Bitmap bitmap)
        {
            pictureBoxVinger.Image?.Dispose();
            pictureBoxVinger.Image = bitmap;
        }

        private void buttonAnnuleren_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
