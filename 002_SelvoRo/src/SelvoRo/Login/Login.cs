/*
 * JSON shapes for token sign-in: the request carries a hash, the reply a token.
 */
using System;
using Newtonsoft.Json;

namespace SelvoRo.Login
{
    [Serializable]
    public class TokenInfo
    {
        [JsonProperty("token")]
        public string Token;
    }

    [Serializable]
    public class TempRegisterAndGetTokenRequest
    {
        [JsonProperty("hash")]
        public string Hash;
    }
}
