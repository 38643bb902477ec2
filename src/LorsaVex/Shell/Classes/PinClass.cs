using System;
using System.IO.Ports;

namespace LorsaVex.Shell.Classes
{
    // Pinautomaat op een seriele poort: het bedrag gaat als regel naar de automaat,
    // de automaat antwoordt met een regel met de status (een getal).
    public static class PinClass
    {
        // Milliseconden wachten op het antwoord van de automaat
        public static int TimeOut = 10000;

        public static int SetPin(string amount, string comport)
        {
            using (SerialPort serialPort = new SerialPort(comport, 9600, Parity.None, 8, StopBits.One))
            {
                serialPort.ReadTimeout = TimeOut;
                serialPort.Open();
                serialPort.WriteLine(amount);
                try
                {
                    return Convert.ToInt32(serialPort.ReadLine().Trim());
                }
                catch (TimeoutException)
                {
                    return -1;
                }
            }
        }
    }
}
