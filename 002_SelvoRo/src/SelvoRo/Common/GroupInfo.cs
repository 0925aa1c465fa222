/*
 * Group id and name, mapped from the "id" and "name" JSON keys.
 */
using Newtonsoft.Json;

namespace SelvoRo.Common
{
    public class GroupInfo
    {
        [JsonProperty("id")]
        public int Id;
        [JsonProperty("name")]
        public string Name;
    }
}
