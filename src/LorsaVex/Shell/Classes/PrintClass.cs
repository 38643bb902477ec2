using System.Collections.Generic;
using System.Drawing.Printing;

namespace LorsaVex.Shell.Classes
{
    public class PrintClass : PrintDocument
    {
        public List<string> printLines { get; set; }
        public List<bool> printBold { get; set; }
    }
}
