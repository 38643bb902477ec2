using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace LorsaVex.Shell.Classes
{
    // Documentscanner via WIA
    public static class WIAScanner
    {
        const int WIA_DPS_DOCUMENT_HANDLING_STATUS = 3087;
        const int FEED_READY = 1;

        public static List<string> GetDevices()
        {
            List<string> devices = new List<string>();
            WIA.DeviceManager manager = new WIA.DeviceManager();
            foreach (WIA.DeviceInfo info in manager.DeviceInfos)
            {
                if (info.Type == WIA.WiaDeviceType.ScannerDeviceType)
                {
                    devices.Add(info.DeviceID);
                }
            }
            return devices;
        }

        // Scant met de eerste scanner; zolang de documentinvoer papier meldt volgt de volgende pagina
        public static List<Image> Scan()
        {
            List<Image> images = new List<Image>();
            WIA.DeviceManager manager = new WIA.DeviceManager();
            WIA.Device device = null;
            foreach (WIA.DeviceInfo info in manager.DeviceInfos)
            {
                if (info.Type == WIA.WiaDeviceType.ScannerDeviceType)
                {
                    device = info.Connect();
                    break;
                }
            }
            if (device == null)
            {
                throw new Exception("Er is geen scanner gevonden");
            }
            WIA.Item item = device.Items[1];
            bool morePages = true;
            while (morePages)
            {
                WIA.ImageFile imageFile = (WIA.ImageFile)item.Transfer(WIA.FormatID.wiaFormatJPEG);
                byte[] data = (byte[])imageFile.FileData.get_BinaryData();
                images.Add(Image.FromStream(new MemoryStream(data)));

                morePages = false;
                foreach (WIA.Property property in device.Properties)
                {
                    if (property.PropertyID == WIA_DPS_DOCUMENT_HANDLING_STATUS)
                    {
                        morePages = (Convert.ToInt32(property.get_Value()) & FEED_READY) != 0;
                    }
                }
            }
            return images;
        }
    }
}
