using System;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsGeneral : Form
    {
        private XDocument settings;

        public SettingsGeneral()
        {
            InitializeComponent();
        }

        private void SettingsGeneral_Load(object sender, EventArgs e)
        {
            try
            {
                settings = SettingsXml.Open();
                textBoxHardwareId.Text = Functions.GetElementValue(SettingsXml.Element(settings, "General"), "HardwareId");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Instellingen lezen mislukt: " + ex.Message, "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonOpslaan_Click(object sender, EventArgs e)
        {
            try
            {
                // MainForm maakt bij het starten een Guid van de HardwareId; leeg geeft een nieuwe
                if (textBoxHardwareId.Text.Trim() != "" && !Guid.TryParse(textBoxHardwareId.Text.Trim(), out Guid _))
                {
                    MessageBox.Show("De HardwareId is geen geldige GUID.", "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                SettingsXml.Element(settings, "General").SetElementValue("HardwareId", textBoxHardwareId.Text.Trim());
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
