using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsPrintersForm : Form
    {
        private XDocument settings;

        public SettingsPrintersForm()
        {
            InitializeComponent();
        }

        private void SettingsPrintersForm_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (string printer in PrinterSettings.InstalledPrinters)
                {
                    comboBoxPrinter.Items.Add(printer);
                }
                settings = SettingsXml.Open();
                XElement cashDrawer = SettingsXml.Element(settings, "CashDrawer");
                comboBoxPrinter.Text = Functions.GetElementValue(cashDrawer, "CashDrawerPrinterID");
                textBoxPaperName.Text = Functions.GetElementValue(cashDrawer, "CashDrawerPrinterPaperName");
                int.TryParse(Functions.GetElementValue(cashDrawer, "CashDrawerPrinterPaperWidth"), out int width);
                int.TryParse(Functions.GetElementValue(cashDrawer, "CashDrawerPrinterPaperHeight"), out int height);
                numericUpDownPaperWidth.Value = Math.Min(Math.Max(width, 0), numericUpDownPaperWidth.Maximum);
                numericUpDownPaperHeight.Value = Math.Min(Math.Max(height, 0), numericUpDownPaperHeight.Maximum);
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
                cashDrawer.SetElementValue("CashDrawerPrinterID", comboBoxPrinter.Text);
                cashDrawer.SetElementValue("CashDrawerPrinterPaperName", textBoxPaperName.Text);
                cashDrawer.SetElementValue("CashDrawerPrinterPaperWidth", ((int)numericUpDownPaperWidth.Value).ToString());
                cashDrawer.SetElementValue("CashDrawerPrinterPaperHeight", ((int)numericUpDownPaperHeight.Value).ToString());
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
