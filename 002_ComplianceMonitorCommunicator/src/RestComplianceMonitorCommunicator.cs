/*
 * Talks to the compliance monitor server over REST: Authorize exchanges an appliance id for a JWT
 * and records its expiry, GetBenchmark downloads a benchmark for data collection, and
 * SendConfigurationData posts scan results. Each request is signed by AddHmac with a timestamp and
 * an HMAC-SHA256 of method, URI and body. It is then sent through a fresh client from BuildClient
 * that carries the current JWT authenticator. The authenticator and TokenExpiredAt are shared
 * state: Authorize sets them, and CheckAuthenticator reads them to skip a new login while the
 * token is unexpired. All calls block on the async RestSharp execute.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ComplianceMonitorCommunicator.DTOs;
using RestSharp;
using RestSharp.Authenticators;
using Utility;

namespace ComplianceMonitorCommunicator
{
    public class RestComplianceMonitorCommunicator : IComplianceMonitorCommunicator
    {
        private readonly string baseUrl;
        /// <summary>
        /// Null until Authorize gets a token; BuildClient copies it into every client, so requests
        /// sent before that carry only the HMAC headers.
        /// </summary>
        private JwtAuthenticator authenticator = null;
        /// <summary>
        /// Kept as given and passed through EncryptionUtil.Decrypt each time a request is signed.
        /// </summary>
        private readonly string sharedKey;
        private readonly IFactroryForIRestClient RestClientFactory;
        /// <summary>
        /// UTC time from the token's exp claim; null when the claim is absent, which makes
        /// CheckAuthenticator report false.
        /// </summary>
        public DateTime? TokenExpiredAt { get; private set; }

        public RestComplianceMonitorCommunicator(string baseUrl, string sharedKey, IFactroryForIRestClient factory)
        {
            this.baseUrl = baseUrl;
            this.sharedKey = sharedKey;
            this.RestClientFactory = factory;
        }

        public bool Authorize(string applianceId)
        {
            // A token that is still unexpired is reused, and no request is sent.
            if (CheckAuthenticator())
            {
                return true;
            }
            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };

            var request = new RestRequest("api/Authentication", Method.Post);
            var dto = new AuthDto()
            {
                ApplianceId = applianceId
            };
            // The same serialized string is both sent and signed, so the hash covers exactly the
            // body the server receives.
            string body = JsonSerializer.Serialize(dto, jsonOptions);
            request.AddBody(body, ContentType.Json);
            AddHmac(request, "POST", body);
            using var client = BuildClient();
            RestResponse response = client.ExecuteAsync(request).GetAwaiter().GetResult();

            // A 401 is reported separately; any other status except 200, or a transport failure,
            // becomes an HttpRequestException.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException($"Unauthorized access to the {baseUrl}");
            }
            else if (!response.IsSuccessful || response.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpRequestException($"Failed to authorize applianceId={applianceId}, error message `{response.ErrorMessage ?? response.Content}`. Please check connection to the `{baseUrl}` server!");
            }
            // The body is read as a flat string map, and the token is expected under the key
            // token.
            var json = JsonSerializer.Deserialize<Dictionary<string, string>>(response.Content, jsonOptions);
            if (json.ContainsKey("token"))
            {
                // Later clients from BuildClient send this token; SetExpiredAt then decides how
                // long CheckAuthenticator will accept it.
                authenticator = new JwtAuthenticator(json["token"]);
                SetExpiredAt(json["token"]);
            }
            else
            {
                // Mostly this will never happen
                throw new Exception("Response didn't contain the token");
            }


            // Only reached after a 200, so this yields true.
            return response.StatusCode == HttpStatusCode.OK;
        }

        public CISBenchmarkDataCollectionDto GetBenchmark(
            string benchmarkType,
            string currentBenchmarkId)
        {
            string apiUrl;
            RestRequest request;
            // Without a current id the URL is api/CISBenchmark/{type}; with one it is
            // api/CISBenchmark/{id}/{type}. For example, id abc and type win give
            // api/CISBenchmark/abc/win.
            if (string.IsNullOrEmpty(currentBenchmarkId))
            {
                apiUrl = "api/CISBenchmark/{benchmarkType}";
                request = new RestRequest(apiUrl).AddUrlSegment("benchmarkType", benchmarkType);
            }
            else
            {
                apiUrl = "api/CISBenchmark/{benchmarkId}/{benchmarkType}";
                request = new RestRequest(apiUrl)
                    .AddUrlSegment("benchmarkId", currentBenchmarkId)
                    .AddUrlSegment("benchmarkType", benchmarkType);
            }
            // Signed after the segments are added, because AddHmac builds the final URI from this
            // request; the empty body still ends the hashed string.
            AddHmac(request, "GET", "");
            using var client = BuildClient();
            RestResponse response = client.ExecuteAsync(request).GetAwaiter().GetResult();

            // A 304 gives null, which callers must take as no newer benchmark, while a 204 throws
            // KeyNotFoundException. Both are checked before the error and OK tests so they get
            // these specific outcomes.
            if (response.StatusCode == HttpStatusCode.NotModified)
            {
                return null;
            }

            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                throw new KeyNotFoundException(
                   $"No benchmark found for benchmarkType='{benchmarkType}' and currentBenchmarkId='{currentBenchmarkId}'");
            }

            if (response.ErrorException != null)
            {
                throw new Exception(
                    $"Got an exception on getting benchmark for benchmarkType='{benchmarkType}' and currentBenchmarkId='{currentBenchmarkId}'",
                    response.ErrorException);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(
                    $"Response code is not 'OK' but '{response.StatusCode}' for benchmarkType='{benchmarkType}' and currentBenchmarkId='{currentBenchmarkId}'");
            }
            
            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            // Property names match regardless of case; a body of literal null would yield a null
            // result.
            var receivedBenchmark = JsonSerializer.Deserialize<CISBenchmarkDataCollectionDto>(response.Content, jsonOptions);
            
            return receivedBenchmark;
        }

        public SendScanDataResultDto SendConfigurationData(CMScanResultDto configurationData)
        {
            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };

            var request = new RestRequest("api/ComplianceMonitor/ScanResult", Method.Post);
            string body = JsonSerializer.Serialize(configurationData, jsonOptions);
            request.AddBody(body, ContentType.Json);
            AddHmac(request, "POST", body);
            using var client = BuildClient();
            RestResponse response = client.ExecuteAsync(request).GetAwaiter().GetResult();
            // Never throws on the HTTP status: the caller reads the numeric code, and ErrorMessage
            // is always filled. For example, a 200 with body ok gives [OK] ok.
            SendScanDataResultDto result = new SendScanDataResultDto()
            {
                StatusCode = (int)response.StatusCode,
                ErrorMessage = $"[{response.StatusCode}] {response.ErrorMessage ?? response.Content}"
            };
            return result;
        }

        private void AddHmac(RestRequest request, string methodName, string body = "")
        {
            // Seconds since the Unix epoch, sent as X-CMo-Timestamp and also the first part of the
            // signed string.
            var unixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            using var client = BuildClient();
            // BuildUri joins the base URL, resource and URL segments. The scheme is then forced to
            // https and percent escapes are decoded, so an http base URL is signed as https.
            var absoluteUri = client.BuildUri(request).AbsoluteUri;
            absoluteUri = absoluteUri.Replace("http://", "https://");
            absoluteUri = WebUtility.UrlDecode(absoluteUri);

            var sharedKeyUtf8 = Encoding.UTF8.GetBytes(EncryptionUtil.Decrypt(sharedKey));
            using var hmacsha256 = new HMACSHA256(sharedKeyUtf8);

            var toHash = $"{unixSeconds}{(request.Method.ToString()).ToUpper()}{absoluteUri}{body}";
            var toHashUtf8 = Encoding.UTF8.GetBytes(toHash);

            var hash = hmacsha256.ComputeHash(toHashUtf8);
            // The Base64 HMAC goes out beside the exact timestamp it was computed with.
            request.AddHeader("X-CMo-Hmac", Convert.ToBase64String(hash));
            request.AddHeader("X-CMo-Timestamp", unixSeconds);
        }

        /// <summary>
        /// Builds a new client on every call so it picks up the current authenticator; before
        /// Authorize has succeeded, that authenticator is null. Callers dispose it after use.
        /// </summary>
        private IRestClient BuildClient()
        {
            var options = new RestClientOptions(this.baseUrl)
            {
                Authenticator = this.authenticator
            };

            var client = this.RestClientFactory.GetRestClient(options);
            return client;
        }

        /// <summary>
        /// True only when a token exists and its expiry is known and not yet past; a token without
        /// an exp claim counts as expired.
        /// </summary>
        public virtual bool CheckAuthenticator()
        {
            if (authenticator == null)
            {
                return false ;
            }
                   
            if (TokenExpiredAt != null && TokenExpiredAt >= DateTime.UtcNow)
            {
                return true;
            }

            return false;
        }

        public virtual void SetExpiredAt(string token)
        {
            // The JWT payload is the second dot-separated part, in base64url: - and _ are mapped
            // back to + and /, and padding is restored. For example, a 10-character payload gets
            // two = signs.
            string payload = token.Split('.')[1];
            payload = payload.Replace('-', '+').Replace('_', '/');
            
            if (payload.Length % 4 != 0)
            {
                payload += new string('=', 4 - (payload.Length % 4));
            }

            byte[] jsonBytes = Convert.FromBase64String(payload);
            payload = Encoding.UTF8.GetString(jsonBytes);

            // With object values each entry arrives as a JsonElement, hence the pattern match; exp
            // is read as a 64-bit number first.
            var result = JsonSerializer.Deserialize<Dictionary<string, object>>(payload, (JsonSerializerOptions)null);
            if (result.ContainsKey("exp"))
            {
                if (result["exp"] is JsonElement jsonElement)
                {
                    // If exp is present but not an integer, TokenExpiredAt keeps its earlier
                    // value.
                    if (jsonElement.TryGetInt64(out long exp))
                    {
                        TokenExpiredAt = DateTimeOffset.FromUnixTimeSeconds(exp).UtcDateTime;
                    }
                    else if (jsonElement.TryGetInt32(out int expInt))
                    {
                        TokenExpiredAt = DateTimeOffset.FromUnixTimeSeconds(expInt).UtcDateTime;
                    }
                }
            }
            else
            {
                TokenExpiredAt = null;
            }
        }

    }
}
