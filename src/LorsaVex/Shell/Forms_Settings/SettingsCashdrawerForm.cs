using System;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsCashdrawerForm : Form
    {
        private XDocument settings;

        public SettingsCashdrawerForm()
        {
            InitializeComponent();
        }

        private void SettingsCashdrawerForm_Load(object sender, EventArgs e)
        {
            try
            {
                settings = SettingsXml.Open();
                XElement cashDrawer = SettingsXml.Element(settings, "CashDrawer");
                checkBoxPresent.Checked = Functions.GetElementValue(cashDrawer, "CashDrawerPresent") == "YES";
                checkBoxOpenByPayment.Checked = Functions.GetElementValue(cashDrawer, "CashDrawerOpenByPayment") == "YES";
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
                XElement cashDrawer = SettingsXml.Element(settings, "CashDrawer");
                cashDrawer.SetElementValue("CashDrawerPresent", checkBoxPresent.Checked ? "YES" : "NO");
                cashDrawer.SetElementValue("CashDrawerOpenByPayment", checkBoxOpenByPayment.Checked ? "YES" : "NO");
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
