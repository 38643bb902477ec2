using System.Drawing.Printing;

namespace LorsaVex.Shell.Classes
{
    public class CashRegisterTicketClassDocument : PrintDocument
    {
        public CashRegisterTicketClass CashRegisterTicketClass { get; set; }
    }
}
