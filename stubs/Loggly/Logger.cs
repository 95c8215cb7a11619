// Stand-in for the Loggly client library: posts one log event as JSON to an input URL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Loggly
{
    public class LogglyConfiguration
    {
        public static string Host { get; set; } = "localhost";

        public static bool UseHttps { get; private set; } = true;

        public static void Configure(Action<LogglyConfiguration> configure) => configure(new LogglyConfiguration());

        public void DontUseHttps() => UseHttps = false;
    }

    public class Logger
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly string _url;

        /// <param name="alternativeUrl">Base address ending with '/', or null for the configured host.</param>
        public Logger(string inputKey, string alternativeUrl = null)
        {
            var root = alternativeUrl ?? $"{(LogglyConfiguration.UseHttps ? "https" : "http")}://{LogglyConfiguration.Host}/";
            _url = root + "inputs/" + inputKey;
        }

        public Task<HttpResponseMessage> Log(string message, string level, IDictionary<string, object> properties)
        {
            var body = new Dictionary<string, object>(properties ?? new Dictionary<string, object>())
            {
                ["message"] = message,
                ["level"] = level
            };
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return _client.PostAsync(_url, content);
        }
    }

    public static class DateTimeExtensions
    {
        public static string ToLogglyDateTime(this DateTime value) =>
            value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
    }
}
