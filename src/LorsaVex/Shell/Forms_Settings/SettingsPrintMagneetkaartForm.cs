using System;
using System.Drawing.Printing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    public partial class SettingsPrintMagneetkaartForm : Form
    {
        // De waarden die MainForm.GetDefaults in de MK-velden leest (veldnaam zonder "MK"), met de standaard van een nieuwe layout
        private static readonly string[] standaardWaarden =
        {
            "fontName=Arial", "fontSize=10", "fontB=False", "fontU=False", "fontI=False", "fontS=False",
            "fontColorA=255", "fontColorR=0", "fontColorG=0", "fontColorB=0",
            "left=0", "top=0", "width=342", "height=216", "background=",
            "showName=", "naamX=0", "naamY=0",
            "showAddress=False", "adresX=0", "adresY=0",
            "showPCCity=False", "pcwoonplaatsX=0", "pcwoonplaatsY=0",
            "showLastname=False", "achternaamX=0", "achternaamY=0",
            "showBirthday=False", "gebdatumX=0", "gebdatumY=0",
            "showCode=False", "nummerX=0", "nummerY=0",
            "showPrefix=False", "tussenX=0", "tussenY=0",
            "showFirstname=False", "voornaamX=0", "voornaamY=0",
            "showPhoto=False", "fotoX=0", "fotoY=0", "fotoW=50", "fotoH=50",
            "showBarcode=False", "barcodeX=0", "barcodeY=0", "barcodeW=50", "barcodeH=50",
            "showQR=False", "qrX=0", "qrY=0", "qrW=50", "qrH=50"
        };

        private XDocument settings;
        private XElement layout;

        // De standaard van een waarde, zoals een nieuwe layout die krijgt
        internal static string Standaard(string naam)
        {
            return standaardWaarden.Single(x => x.StartsWith(naam + "=")).Substring(naam.Length + 1);
        }

        public SettingsPrintMagneetkaartForm()
        {
            InitializeComponent();
        }

        private void SettingsPrintMagneetkaartForm_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (string printer in PrinterSettings.InstalledPrinters)
                {
                    comboBoxPrinter.Items.Add(printer);
                }
                settings = SettingsXml.Open();
                foreach (XElement element in settings.Root.Elements().Where(x => Regex.IsMatch(x.Name.LocalName, "^Magneetkaart[0-9]*$")))
                {
                    comboBoxLayout.Items.Add(element.Name.LocalName);
                }
                if (comboBoxLayout.Items.Count == 0)
                {
                    buttonNieuweLayout_Click(sender, e);
                }
                else
                {
                    comboBoxLayout.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Instellingen lezen mislukt: " + ex.Message, "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void comboBoxLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            LayoutBewaren();
            layout = SettingsXml.Element(settings, (string)comboBoxLayout.SelectedItem);
            comboBoxPrinter.Text = Functions.TryGetAddElementValue(layout, "PrinterName", "");
            bool.TryParse(Functions.GetElementValue(layout, "ShowButton"), out bool showButton);
            checkBoxShowButton.Checked = showButton;
            dataGridViewWaarden.Rows.Clear();
            foreach (string standaard in standaardWaarden)
            {
                string[] naamWaarde = standaard.Split('=');
                dataGridViewWaarden.Rows.Add(naamWaarde[0], Functions.TryGetAddElementValue(layout, naamWaarde[0], naamWaarde[1]));
            }
        }

        // De layout in beeld terug in settings (nog niet in het bestand)
        private void LayoutBewaren()
        {
            if (layout == null) return;
            dataGridViewWaarden.EndEdit();
            layout.SetElementValue("PrinterName", comboBoxPrinter.Text);
            layout.SetElementValue("ShowButton", checkBoxShowButton.Checked.ToString());
            foreach (DataGridViewRow row in dataGridViewWaarden.Rows)
            {
                layout.SetElementValue((string)row.Cells[columnNaam.Index].Value, Convert.ToString(row.Cells[columnWaarde.Index].Value));
            }
        }

        private void buttonNieuweLayout_Click(object sender, EventArgs e)
        {
            string naam = "Magneetkaart";
            for (int i = 2; comboBoxLayout.Items.Contains(naam); i++)
            {
                naam = "Magneetkaart" + i;
            }
            comboBoxLayout.Items.Add(naam);
            comboBoxLayout.SelectedItem = naam;
        }

        private void buttonOpslaan_Click(object sender, EventArgs e)
        {
            try
            {
                LayoutBewaren();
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
