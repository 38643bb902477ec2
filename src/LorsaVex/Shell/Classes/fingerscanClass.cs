namespace LorsaVex.Shell.Classes
{
    public class fingerscanClass
    {
        public int MemberId { get; set; }
        public byte[] Template { get; set; }
    }
}
