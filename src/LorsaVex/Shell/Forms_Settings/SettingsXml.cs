using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell.Forms_Settings
{
    // settings.xml zoals MainForm het leest: root PartnerSettings, waarden als tekst
    internal static class SettingsXml
    {
        public static string SettingFile
        {
            get { return Application.StartupPath + "\\settings.xml"; }
        }

        public static XDocument Open()
        {
            if (!File.Exists(SettingFile))
            {
                return new XDocument(new XElement("PartnerSettings"));
            }
            // Via een stream: XDocument.Load(string) leest het pad als URI, en die maakt van een backslash een "/"
            using (FileStream stream = File.OpenRead(SettingFile))
            {
                return XDocument.Load(stream);
            }
        }

        public static void Save(XDocument settings)
        {
            settings.Save(SettingFile);
        }

        // Het element onder PartnerSettings, aangemaakt als het er nog niet is
        public static XElement Element(XDocument settings, string name)
        {
            XElement element = settings.Root.Element(name);
            if (element == null)
            {
                element = new XElement(name);
                settings.Root.Add(element);
            }
            return element;
        }

        // Een rij per element; DataPropertyName van de kolom is de naam van de waarde, vinkjes zijn "1"/"0"
        public static void LoadGrid(DataGridView grid, IEnumerable<XElement> items)
        {
            foreach (XElement item in items)
            {
                DataGridViewRow row = grid.Rows[grid.Rows.Add()];
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    string value = Functions.GetElementValue(item, column.DataPropertyName);
                    if (column is DataGridViewCheckBoxColumn)
                    {
                        row.Cells[column.Index].Value = value == "1";
                    }
                    else if (!(column is DataGridViewComboBoxColumn combo) || combo.Items.Contains(value))
                    {
                        row.Cells[column.Index].Value = value;
                    }
                }
            }
        }

        public static void SaveGrid(DataGridView grid, XElement list, string itemName)
        {
            grid.EndEdit();
            list.RemoveNodes();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow) continue;
                var item = new XElement(itemName);
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    object value = row.Cells[column.Index].Value;
                    if (column is DataGridViewCheckBoxColumn)
                    {
                        item.Add(new XElement(column.DataPropertyName, true.Equals(value) ? "1" : "0"));
                    }
                    else
                    {
                        item.Add(new XElement(column.DataPropertyName, Convert.ToString(value)));
                    }
                }
                list.Add(item);
            }
        }
    }
}
