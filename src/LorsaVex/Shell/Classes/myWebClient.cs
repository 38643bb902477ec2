using System.Net;
using System.Text;

namespace LorsaVex.Shell.Classes
{
    // WebClient that carries the VO token with every request
    public class myWebClient : WebClient
    {
        public myWebClient(string token)
        {
            Encoding = Encoding.UTF8;
            Headers["token"] = token;
        }

        public string UploadJson(string url, string json)
        {
            Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
            return UploadString(url, "POST", json);
        }
    }
}
