/*
 * Plain result of a token request: HTTP status, access and refresh tokens, expiry as an unparsed
 * string, and error text.
 */
using System.Net;

namespace Evtalix.Model
{
    public class MicroserviceTokenResponse
    {
        public HttpStatusCode statusCode { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public string expireDate { get; set; }
        public string error { get; set; }
    }
}
