using System;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsPinForm : Form
    {
        private XDocument settings;

        public SettingsPinForm()
        {
            InitializeComponent();
        }

        private void SettingsPinForm_Load(object sender, EventArgs e)
        {
            try
            {
                settings = SettingsXml.Open();
                XElement pin = SettingsXml.Element(settings, "Pin");
                checkBoxPresent.Checked = Functions.GetElementValue(pin, "Present") == "TRUE";
                textBoxComport.Text = Functions.GetElementValue(pin, "Comport");
                if (decimal.TryParse(Functions.GetElementValue(pin, "TimeOut"), out decimal timeOut))
                {
                    numericUpDownTimeOut.Value = Math.Min(Math.Max(timeOut, numericUpDownTimeOut.Minimum), numericUpDownTimeOut.Maximum);
                }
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
                XElement pin = SettingsXml.Element(settings, "Pin");
                pin.SetElementValue("Present", checkBoxPresent.Checked ? "TRUE" : "FALSE");
                pin.SetElementValue("Comport", textBoxComport.Text);
                pin.SetElementValue("TimeOut", ((int)numericUpDownTimeOut.Value).ToString());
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
