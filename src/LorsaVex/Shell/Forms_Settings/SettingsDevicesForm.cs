using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using Neurotec.DeviceManager;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsDevicesForm : Form
    {
        private XDocument settings;

        public SettingsDevicesForm()
        {
            InitializeComponent();
        }

        public void ShowTourniquet(bool show)
        {
            columnTourniquet.Visible = show;
        }

        // Een vinger op een scanner terwijl een Vinger-lezer gekozen is: die lezer krijgt het serienummer van de scanner
        public bool Vingerscanner_Finger_Placed(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<bool>(() => Vingerscanner_Finger_Placed(sender, e)));
            }
            dataGridViewReaders.EndEdit();
            DataGridViewRow row = dataGridViewReaders.CurrentRow;
            if (row == null || row.IsNewRow || Convert.ToString(row.Cells[columnType.Index].Value) != "Vinger")
            {
                return false;
            }
            row.Cells[columnVingerscanner.Index].Value = Functions.GetBrackets(((FPScanner)sender).Id);
            return true;
        }

        public bool VingerScanner_ImageScanned(object sender, FPScannerImageScannedEventArgs ea)
        {
            Bitmap bitmap = ea.Image.ToBitmap();
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<bool>(() => ToonVinger(sender, bitmap)));
            }
            return ToonVinger(sender, bitmap);
        }

        private bool ToonVinger(object sender, Bitmap bitmap)
        {
            pictureBoxVinger.Image?.Dispose();
            pictureBoxVinger.Image = bitmap;
            return Vingerscanner_Finger_Placed(sender, EventArgs.Empty);
        }

        private void SettingsDevicesForm_Load(object sender, EventArgs e)
        {
            try
            {
                settings = SettingsXml.Open();
                SettingsXml.LoadGrid(dataGridViewReaders, SettingsXml.Element(settings, "Readers").Elements("Reader"));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Instellingen lezen mislukt: " + ex.Message, "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dataGridViewReaders_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            e.Row.Cells[columnType.Index].Value = "Magneet";
            e.Row.Cells[columnBaudrate.Index].Value = "9600";
            e.Row.Cells[columnParity.Index].Value = "None";
            e.Row.Cells[columnDatabits.Index].Value = "8";
            e.Row.Cells[columnStopbits.Index].Value = "1";
            e.Row.Cells[columnControleBalie.Index].Value = false;
            e.Row.Cells[columnControleKassa.Index].Value = false;
            e.Row.Cells[columnControleToekennen.Index].Value = false;
        }

        private void buttonOpslaan_Click(object sender, EventArgs e)
        {
            try
            {
                SettingsXml.SaveGrid(dataGridViewReaders, SettingsXml.Element(settings, "Readers"), "Reader");
                SettingsXml.Save(settings);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Instellingen opslaan mislukt: " + ex.Message, "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonAnnuleren_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
