/*
 * Error message read from the "error" key of a JSON error body.
 */
using Newtonsoft.Json;

namespace SelvoRo.Common
{
    public class ErrorResponse
    {
        [JsonProperty("error")]
        public string Error;
    }
}
