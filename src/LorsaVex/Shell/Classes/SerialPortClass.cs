using System.IO.Ports;

namespace LorsaVex.Shell.Classes
{
    public class SerialPortClass
    {
        public SerialPort serialPort { get; set; }
        public string code { get; set; }

        public SerialPortClass(SerialPort serialPort, string code)
        {
            this.serialPort = serialPort;
            this.code = code;
        }
    }
}
