/*
 * User profile as sent by the server, with the API token under "api_token"; the update methods
 * change profile fields in place.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SelvoRo.Common
{
    [Serializable]
    public class UserInfo
    {
        [JsonProperty("id")]
        public long UserId;
        [JsonProperty("name")]
        public string UserName;
        [JsonProperty("email")]
        public string Email;
        [JsonProperty("phone")]
        public string Phone;
        [JsonProperty("roles")]
        public string Roles;
        [JsonProperty("method")]
        public string Method;
        [JsonProperty("social_id")]
        public string SocialId;
        [JsonProperty("api_token")]
        public string Token;

        /// <summary>
        /// Copies only name, phone, email and method; id, roles, social id and token keep their
        /// current values.
        /// </summary>
        public void UpdateInfo(UserInfo userInfo)
        {
            UserName = userInfo.UserName;
            Phone = userInfo.Phone;
            Email = userInfo.Email;
            Method = userInfo.Method;
        }

        /// <summary>
        /// Leaves the authorization method unchanged.
        /// </summary>
        public void UpdateInfo(string mail, string name, string phone)
        {
            Email = mail;
            UserName = name;
            Phone = phone;
        }

        /// <summary>
        /// Stores the method string as given, without checks.
        /// </summary>
        public void SetAutorizationMethod(string method)
        {
            Method = method;
        }
    }
}
