using System.Drawing.Printing;

namespace LorsaVex.Shell.Classes
{
    public class LessonTicketClass : PrintDocument
    {
        public string Facilityname { get; set; }
        public string EnterDate { get; set; }
        public string FullName { get; set; }
        public string ExtraText { get; set; }
    }
}
