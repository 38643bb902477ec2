using Newtonsoft.Json;

namespace LorsaVex.Shell.Classes
{
    // JSON body with one property "d" holding the value: {"d": value}
    public class d<T>
    {
        [JsonProperty("d")]
        public T value { get; set; }

        public d(T value)
        {
            this.value = value;
        }
    }
}
