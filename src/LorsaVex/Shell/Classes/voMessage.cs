namespace LorsaVex.Shell.Classes
{
    public class voMessage
    {
        public string message { get; set; }
        public string type { get; set; }

        public voMessage(string message, string type)
        {
            this.message = message;
            this.type = type;
        }
    }
}
