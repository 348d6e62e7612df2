/*
 * Holds a server's remote and local address strings, serialized to JSON as "remoteAddress" and
 * "localAddress", each defaulting to empty.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Server.Features.Administration;

    public class CommonServerConfigDto
    {
        [JsonPropertyName("remoteAddress")]
        public string RemoteAddress { get; set; } = string.Empty;
        [JsonPropertyName("localAddress")]
        public string LocalAddress { get; set; } = string.Empty;
    }
