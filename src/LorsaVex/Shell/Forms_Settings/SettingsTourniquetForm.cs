using System;
using System.Windows.Forms;
using System.Xml.Linq;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsTourniquetForm : Form
    {
        private XDocument settings;

        public SettingsTourniquetForm()
        {
            InitializeComponent();
        }

        private void SettingsTourniquetForm_Load(object sender, EventArgs e)
        {
            try
            {
                settings = SettingsXml.Open();
                SettingsXml.LoadGrid(dataGridViewTourniquets, SettingsXml.Element(settings, "Tourniquets").Elements("Tourniquet"));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Instellingen lezen mislukt: " + ex.Message, "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dataGridViewTourniquets_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            e.Row.Cells[columnIsUSB.Index].Value = false;
            e.Row.Cells[columnSignalLength.Index].Value = "1";
            e.Row.Cells[columnCheckOpen.Index].Value = false;
        }

        private void buttonOpslaan_Click(object sender, EventArgs e)
        {
            try
            {
                SettingsXml.SaveGrid(dataGridViewTourniquets, SettingsXml.Element(settings, "Tourniquets"), "Tourniquet");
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
