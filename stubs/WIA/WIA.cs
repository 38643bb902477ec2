// Stand-in for the WIA automation library (Interop.WIA, "Microsoft Windows Image Acquisition Library v2.0"):
// only the members WIAScanner calls. Its one scanner, "Stand-in scanner", is a document feeder whose pages
// are the image files in the folder that STANDIN_WIA_DIR names: each Transfer hands out the oldest file
// (its bytes as they are) and removes it. No scanner when the variable is unset or the folder is missing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        ScannerDeviceType = 1
    }

    public static class FormatID
    {
        public const string wiaFormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
    }

    public class DeviceManager
    {
        public DeviceInfos DeviceInfos
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("STANDIN_WIA_DIR");
                List<DeviceInfo> infos = new List<DeviceInfo>();
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    infos.Add(new DeviceInfo(folder));
                }
                return new DeviceInfos(infos);
            }
        }
    }

    public class DeviceInfos : IEnumerable
    {
        private readonly List<DeviceInfo> infos;
        internal DeviceInfos(List<DeviceInfo> infos) { this.infos = infos; }
        public IEnumerator GetEnumerator() { return infos.GetEnumerator(); }
    }

    public class DeviceInfo
    {
        private readonly string folder;
        internal DeviceInfo(string folder) { this.folder = folder; }
        public string DeviceID { get { return "Stand-in scanner"; } }
        public WiaDeviceType Type { get { return WiaDeviceType.ScannerDeviceType; } }
        public Device Connect() { return new Device(folder); }
    }

    public class Device
    {
        internal const int WIA_DPS_DOCUMENT_HANDLING_STATUS = 3087;
        internal const int FEED_READY = 1;
        private readonly string folder;
        internal Device(string folder) { this.folder = folder; }

        internal string OldestPage()
        {
            return new DirectoryInfo(folder).GetFiles().OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name).Select(f => f.FullName).FirstOrDefault();
        }

        public Items Items { get { return new Items(new Item(this)); } }

        public Properties Properties
        {
            get { return new Properties(new Property(WIA_DPS_DOCUMENT_HANDLING_STATUS, OldestPage() != null ? FEED_READY : 0)); }
        }
    }

    public class Items
    {
        private readonly Item item;
        internal Items(Item item) { this.item = item; }
        // 1-based, as in WIA
        public Item this[int index]
        {
            get
            {
                if (index != 1) throw new ArgumentOutOfRangeException("index");
                return item;
            }
        }
    }

    public class Item
    {
        // WIA_ERROR_PAPER_EMPTY
        private const int PaperEmpty = unchecked((int)0x80210003);
        private readonly Device device;
        internal Item(Device device) { this.device = device; }

        public object Transfer(string FormatID)
        {
            string page = device.OldestPage();
            if (page == null) throw new COMException("Er zijn geen documenten in de documentinvoer.", PaperEmpty);
            byte[] data = File.ReadAllBytes(page);
            File.Delete(page);
            return new ImageFile(data);
        }
    }

    public class Properties : IEnumerable
    {
        private readonly Property[] properties;
        internal Properties(params Property[] properties) { this.properties = properties; }
        public IEnumerator GetEnumerator() { return properties.GetEnumerator(); }
    }

    public class Property
    {
        private readonly object value;
        internal Property(int propertyID, object value) { PropertyID = propertyID; this.value = value; }
        public int PropertyID { get; private set; }
        public object get_Value() { return value; }
    }

    public class ImageFile
    {
        internal ImageFile(byte[] data) { FileData = new Vector(data); }
        public Vector FileData { get; private set; }
    }

    public class Vector
    {
        private readonly byte[] data;
        internal Vector(byte[] data) { this.data = data; }
        public object get_BinaryData() { return data; }
    }
}
