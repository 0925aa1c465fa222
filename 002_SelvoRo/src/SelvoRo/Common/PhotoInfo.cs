/*
 * One photo record from JSON: id, description, and two image paths, the second under "photo2000".
 */
using System;
using Newtonsoft.Json;

namespace SelvoRo.Common
{
    [Serializable]
    public class PhotoInfo
    {
        [JsonProperty("id")]
        public int Id;
        [JsonProperty("photo")]
        public string PhotoPath;
        [JsonProperty("photo2000")]
        public string PhotoPathFullRes;
        [JsonProperty("description")]
        public string Description;
    }
}
