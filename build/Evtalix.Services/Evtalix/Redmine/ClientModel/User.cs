/*
 * Models the user record, which CurrentUserWrapper unwraps from the user key, with its API key,
 * Easy user type and token list; CurrentUser adds nothing, so it reads the same fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evtalix.Redmine.ClientModel
{
    public class User
    {
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore skips a null on writing and leaves the property unset on
        /// reading a null, so this and Tokens may stay null.
        /// </summary>
        [JsonProperty("easy_user_type", NullValueHandling = NullValueHandling.Ignore)]
        public EasyUserType EasyUserType { get; set; }

        [JsonProperty("tokens", NullValueHandling = NullValueHandling.Ignore)]
        public List<Token> Tokens { get; set; }
    }

    public class CurrentUser : User
    {
    }

    internal class CurrentUserWrapper
    {
        [JsonProperty("user")]
        public User User { get; set; }
    }

    public class EasyUserType
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class Token
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
