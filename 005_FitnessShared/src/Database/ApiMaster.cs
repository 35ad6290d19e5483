/*
 * Wraps the app's HTTP calls to four backend APIs. It covers conditional GETs that use
 * If-Modified-Since, JSON POSTs, bearer-token requests with any verb, and in-app purchase receipt
 * checks. Most calls first check Settings.IsOnline and build the address with GetUrl from a base
 * address, the function name and the optional Parameter. Each call then takes a fresh HttpClient
 * from GetClient and disposes it after one request, and response bodies go through
 * GetReturnObject. Errors raised while sending are caught and mostly reported through
 * ExceptionComponent, and the caller gets default(T), false or a null response instead.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Net.Security;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;
using Fitness.Shared.Database.Model;
using System.Text;
using System.Net.Http.Headers;
using Fitness.Shared.Models.Iap;
using Fitness.Shared.Components;
using Newtonsoft.Json.Linq;
using Microsoft.AppCenter.Crashes;
using Fitness.Shared.Helpers;

namespace Fitness.Shared.Database
{
    /// <summary>
    /// An instance holds only a JSON serializer and the Parameter suffix, and HttpClients are made
    /// per request. A Parameter value therefore applies to every later call on the same instance
    /// until it is changed.
    /// </summary>
    public class ApiMaster : IApiMaster
    {
        #region Properties

        /// <summary>
        /// Azure Functions reads its function access key from this header. HeaderValue goes with
        /// core, sync and service calls that need a key, and IapHeaderValue goes with receipt
        /// checks.
        /// </summary>
        private const string HeaderName = "x-functions-key";
        private const string HeaderValue = "<functions-key>";
        private const string IapHeaderValue = "<iap-functions-key>";

        /// <summary>
        /// Base addresses end in "/" because GetUrl appends the function name directly. With
        /// IXVATEC_API_URL set to "X/", the trailing slash is trimmed and CoreApiUrl becomes
        /// "X/core/api/".
        /// </summary>
        private static string CoreApiUrl => ApiUrl("https://core-api.example/api/", "core");
        private static string SyncApiUrl => ApiUrl("https://sync-api.example/api/", "sync");
        private static string IapUrl => ApiUrl("https://iap-api.example/api/", "iap");
        private static string ServiceUrl3 => ApiUrl("https://service-api.example/api/", "service");

        // When set, IXVATEC_API_URL replaces the four base addresses: one server, each API under its own path.
        private static string ApiUrl(string given, string name) =>
            Environment.GetEnvironmentVariable("IXVATEC_API_URL") is string url ? $"{url.TrimEnd('/')}/{name}/api/" : given;

        // The string that to append to the Urls
        public string Parameter
        {
            get { return _parameter; }
            set
            {
                // No validation is done. GetUrl treats null, empty or whitespace as no suffix, and
                // any other value is appended to every URL this instance builds afterwards.
                _parameter = value;
            }
        }
        #endregion

        #region Objects

        // Serializer & Deserializer
        private readonly Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();

        // The string that to append to the Url
        private string _parameter;

        #endregion

        #region Constructor

        public ApiMaster()
        {
        }
        #endregion

        /// <summary>
        /// Builds a new client per call. On Android and iOS the handler takes its proxy from the
        /// platform's IProxyInfoProvider and accepts a server certificate only when no SSL policy
        /// errors are reported. If that setup throws, the failure is reported and null is returned.
        /// Other platforms get a default HttpClient, and a given header becomes the Authorization
        /// for every request on that client.
        /// </summary>
        private static HttpClient GetClient(AuthenticationHeaderValue authValue = null)
        {
            HttpClient client = null;
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                try
                {
                    client = new HttpClient(new HttpClientHandler
                    {
                        Proxy = DependencyService.Get<Helpers.IProxyInfoProvider>().GetProxySettings(),
                        ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                        {
                            return sslPolicyErrors == SslPolicyErrors.None;
                        }
                    });
                }
                catch(Exception e)
                {
                    // The client is still null here because its construction is what threw. Only
                    // the auth scheme is logged, not the token.
                    Dictionary<string, object> dictionary = new Dictionary<string, object> { { "authValue", authValue?.Scheme }, { "client", client } };

                    ExceptionComponent.Report(e, dictionary, Severity.Error, nameof(GetClient));
                }
            }
            else
            {
                client = new HttpClient();
            }

            if (client != null && authValue != null)
            {
                client.DefaultRequestHeaders.Authorization = authValue;
            }

            return client;
        }

        /// <summary>
        /// Conditional GET for one object. On 200 it returns the deserialized body and the server's
        /// Last-Modified. On 304 it returns default(T), keeping the caller's timestamp only if it
        /// matches the 304's Last-Modified header. Other statuses, offline, cancellation and errors
        /// yield default(T) with the current timestamp. An explicit url replaces the GetUrl result,
        /// so Parameter is not applied.
        /// </summary>
        public async Task<(T item, DateTimeOffset? LastModified)> GetItemAsync<T>(string apiFunction, string url = null,
            CancellationToken ct = default(CancellationToken),
            DateTimeOffset? lastModified = null)
        {
            var returnObject = default(T);
            // This runs outside the try, so a malformed url or a GetUrl failure reaches the caller
            // as an exception.
            var getUrl = url != null ? new Uri(url) : GetUrl(apiFunction);
            try
            {
                // Being offline is signalled by this exception; the general catch below recognises
                // its message and skips reporting.
                if (!Settings.IsOnline())
                {
                    throw new System.Net.WebException("No Internet Connection");
                }

                using (var client = GetClient())
                {
                    // A null lastModified removes the header, so the first fetch is unconditional
                    // and gets a full response.
                    client.DefaultRequestHeaders.IfModifiedSince = lastModified;
                    client.DefaultRequestHeaders.Add(HeaderName, HeaderValue);

                    var request = new HttpRequestMessage()
                    {
                        Method = HttpMethod.Get,
                        RequestUri = getUrl,
                        Version = new Version(2, 0)
                    };

                    // ResponseHeadersRead returns before the body arrives, so GetReturnObject must
                    // read the body inside this using block, before the response is disposed.
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct))
                    {
                        if (response != null)
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                if (response.StatusCode == HttpStatusCode.NotModified)
                                {
                                    // Suppose the caller passes T1. If the 304 carries
                                    // Last-Modified T1, T1 is returned. If it carries T2 or none,
                                    // null is returned, and the next call sends no
                                    // If-Modified-Since.
                                    if (lastModified != response.Content.Headers.LastModified)
                                    {
                                        lastModified = null;
                                    }
                                    return (returnObject, lastModified);
                                }
                                else
                                {
                                    // Other failing statuses are reported but not thrown, and the
                                    // result stays default(T).
                                    ExceptionComponent.Report(new HttpRequestException(), apiFunction, response, Severity.Error, nameof(GetItemAsync));
                                }
                            }
                            else
                            {
                                lastModified = response.Content.Headers.LastModified;
                                returnObject = await GetReturnObject<T>(response);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (HttpRequestException e) { }
            catch (Exception e)
            {
                // The offline exception and "failed to connect" errors for url go unreported. url
                // is the caller's argument here, which is null when GetUrl built the address.
                if (!e.ToString().Contains("failed to connect to " + url) && e.Message != "No Internet Connection")
                {
                    ExceptionComponent.Report(e,
                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "Url", url }, { "lastModified", lastModified } },
                        Severity.Error, nameof(GetItemAsync));
                }
                return (returnObject, lastModified);
            }
            return (returnObject, lastModified);
        }

        /// <summary>
        /// Same conditional GET as GetItemAsync, plus a flag. The flag is true after a 200 and also
        /// on 304, where the returned timestamp is the 304's own Last-Modified header, not the
        /// caller's. It stays false on other statuses, offline, cancellation and errors.
        /// </summary>
        public async Task<(T item, DateTimeOffset? LastModified, bool IsModified)> GetItemsAsync<T>(string apiFunction, string url = null,
            CancellationToken cancellationToken = default(CancellationToken),
            DateTimeOffset? lastModified = null)
        {
            var returnObject = default(T);
            var isModified = false;
            var getUrl = url != null ? new Uri(url) : GetUrl(apiFunction);
            try
            {
                if (!Settings.IsOnline())
                {
                    throw new System.Net.WebException("No Internet Connection");
                }

                var request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Get,
                    RequestUri = getUrl,
                    Version = new Version(2, 0)
                };
                using (var client = GetClient())
                {
                    client.DefaultRequestHeaders.IfModifiedSince = lastModified;
                    client.DefaultRequestHeaders.Add(HeaderName, HeaderValue);

                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                    {
                        if (response != null)
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                if (response.StatusCode == HttpStatusCode.NotModified)
                                {
                                    if (lastModified != response.Content.Headers.LastModified)
                                    {
                                        lastModified = null;
                                    }
                                    return (default(T), response.Content.Headers.LastModified, true);
                                }
                                else
                                {
                                    ExceptionComponent.Report(new HttpRequestException("GetItemsAsync failed"),
                                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "Url", url }, { "lastModified", lastModified }, { "response", response } },
                                        Severity.Error, nameof(GetItemsAsync));
                                }
                            }
                            else
                            {
                                // Marks that a fresh body arrived with this response.
                                isModified = true;
                                lastModified = response.Content.Headers.LastModified;
                                returnObject = await GetReturnObject<T>(response);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (HttpRequestException httpex) { }
            catch (Exception e)
            {
                if (!e.ToString().Contains("failed to connect to " + url) && e.Message != "No Internet Connection")
                {
                    ExceptionComponent.Report(e,
                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "Url", url }, { "lastModified", lastModified } },
                        Severity.Error, nameof(GetItemsAsync));
                }
                return (returnObject, lastModified, isModified);
            }
            return (returnObject, lastModified, isModified);
        }

        /// <summary>
        /// Posts newObject as a body and returns true only on a success status. authType "Basic"
        /// goes to ServiceUrl3 with the given token and no function key; any other scheme goes to
        /// CoreApiUrl with the function key added. A null object returns true without sending, but
        /// only after the online check, so offline still gives false.
        /// </summary>
        public async Task<bool> PostDataAsync<T>(string apiFunction, T newObject,
            CancellationToken ct = default(CancellationToken),
            string authType = "Basic", string token = "<basic-auth-token>")
        {
            var success = false;
            var postUrl = GetUrl(apiFunction, authType == "Basic" ? ServiceUrl3 : CoreApiUrl);
            var authValue = new AuthenticationHeaderValue(authType, token);

            try
            {
                if (!Settings.IsOnline())
                {
                    throw new System.Net.WebException("No Internet Connection");
                }

                if (newObject == null)
                {
                    return true;
                }

                var content = GetContentPost<T>(newObject);

                using (var client = GetClient(authValue))
                {
                    if (authType != "Basic")
                    {
                        client.DefaultRequestHeaders.Add(HeaderName, HeaderValue);
                    }

                    var request = new HttpRequestMessage()
                    {
                        Method = HttpMethod.Post,
                        RequestUri = postUrl,
                        Version = new Version(2, 0),
                        Content = content
                    };

                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct))
                    {
                        if (response != null)
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                // Failures of the "NewError" call itself are not passed to
                                // ExceptionComponent.
                                if (apiFunction != "NewError")
                                {
                                    ExceptionComponent.Report(new HttpRequestException(), postUrl.AbsoluteUri, response, Severity.Critical, nameof(PostDataAsync));
                                }
                            }
                            else
                            {
                                success = true;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Offline gives false without a report; every other exception is reported and also
                // gives false.
                if (e.Message != "No Internet Connection")
                {
                    ExceptionComponent.Report(e,
                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "Url", ServiceUrl3 }, { "Object", newObject } },
                        Severity.Error, nameof(PostDataAsync));
                }
                return false;
            }
            return success;
        }

        /// <summary>
        /// Sends newObject to SyncApiUrl with a bearer token and the given verb, without the
        /// function key, and reports only whether the status was a success. A null response from
        /// SendAzureRequestWithJwt gives false; that happens when offline, cancelled or failed.
        /// </summary>
        public async Task<bool> SyncCoreDataWithAuthAsync<T>(string apiFunction, T newObject, string jwtToken,
                                                    string requestType,
                                                    CancellationToken ct = default(CancellationToken))
        {
            var success = false;
            try
            {
                if (!Settings.IsOnline())
                {
                    throw new System.Net.WebException("No Internet Connection");
                }

                // using accepts a null response and simply skips disposal, so the null check can
                // come inside.
                using (var response = await SendAzureRequestWithJwt<T>(apiFunction, jwtToken, requestType, false, newObject, ct))
                {
                    success = response != null && response.IsSuccessStatusCode;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                if (e.Message != "No Internet Connection")
                {
                    ExceptionComponent.Report(e,
                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "requesttype", requestType }, { "Url", SyncApiUrl }, { "Object", newObject } },
                        Severity.Error, nameof(SyncCoreDataWithAuthAsync));
                }
            }
            return success;
        }

        /// <summary>
        /// Like SyncCoreDataWithAuthAsync, but returns the deserialized body, or default(T) on any
        /// failure. isServerless switches the target to CoreApiUrl and adds the function key. The
        /// request body and the result share the type T.
        /// </summary>
        public async Task<T> CoreDataWithAuthAsync<T>(string apiFunction, string jwtToken, string requestType, bool isServerless = false,
                                                    T newObject = default(T),
                                                    CancellationToken ct = default(CancellationToken))
        {
            var returnObject = default(T);
            try
            {
                if (!Settings.IsOnline())
                {
                    throw new System.Net.WebException("No Internet Connection");
                }

                using (var response = await SendAzureRequestWithJwt<T>(apiFunction, jwtToken, requestType, isServerless, newObject, ct))
                {
                    if (response != null)
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            // Only failed responses that IsResponseToReport accepts are reported;
                            // it reads the body while the response is still open.
                            if (await IsResponseToReport(response))
                            {
                                ExceptionComponent.Report(new HttpRequestException(),
                                    new Dictionary<string, object>
                                    {
                                        { "apiFunction", apiFunction },{ "response", response },{ "requestType", requestType },
                                        { "newObject", newObject }
                                    }
                                    , Severity.Error, nameof(CoreDataWithAuthAsync));
                            }
                        }
                        else
                        {
                            returnObject = await GetReturnObject<T>(response);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                if (e.Message != "No Internet Connection")
                {
                    ExceptionComponent.Report(e,
                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "requesttype", requestType }, { "Url", SyncApiUrl }, { "Object", newObject } },
                        Severity.Error, nameof(CoreDataWithAuthAsync));
                }
                return returnObject;
            }
            return returnObject;
        }

        /// <summary>
        /// Parses the body as a JObject first, which gives null when the body isn't JSON. The
        /// result is true only when the status is 401 Unauthorized.
        /// </summary>
        private async Task<bool> IsResponseToReport(HttpResponseMessage response)
        {
            var content = await GetReturnObject<JObject>(response);
            return response.StatusCode == HttpStatusCode.Unauthorized &&
                                    !(response.StatusCode == HttpStatusCode.NotFound &&
                                    content is not null &&
                                    content.ToString().Contains("user not found"));
        }

        /// <summary>
        /// Posts the receipt to IapUrl plus urlSuffix with the IAP function key and returns true on
        /// a success status. It has no online check and no separate cancellation catch, so being
        /// offline or cancelled is reported like any other exception and returns false.
        /// </summary>
        public async Task<bool> InAppPurchaseVerify(string urlSuffix, Receipt receipt, CancellationToken ct = default(CancellationToken))
        {
            var success = false;
            try
            {
                // StringContent(string) keeps its default text/plain media type, not the
                // application/json that GetContentPost sets.
                var content = new StringContent(JsonConvert.SerializeObject(receipt));
                using (var client = GetClient())
                {
                    client.DefaultRequestHeaders.Add(HeaderName, IapHeaderValue);

                    var request = new HttpRequestMessage()
                    {
                        Method = HttpMethod.Post,
                        RequestUri = new Uri(IapUrl + urlSuffix),
                        Version = new Version(2, 0),
                        Content = content
                    };

                    using (var response = await client.SendAsync(request, ct))
                    {
                        if (response != null)
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                ExceptionComponent.Report(new HttpRequestException(), nameof(InAppPurchaseVerify), response, Severity.Error, nameof(InAppPurchaseVerify));
                                return false;
                            }
                            else
                            {
                                success = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, new Dictionary<string, object> { { "receipt", receipt } }, Severity.Error, nameof(InAppPurchaseVerify));
            }
            return success;
        }

        #region Private functions

        /// <summary>
        /// Shared sender for the JWT methods, and callers own and dispose the returned response.
        /// When isServerless it targets CoreApiUrl and adds the function key, otherwise it targets
        /// SyncApiUrl. It adds a Bearer header when jwtToken is non-null and attaches newObject as
        /// the body when it is non-null. It returns null when offline, cancelled or failing.
        /// </summary>
        private async Task<HttpResponseMessage> SendAzureRequestWithJwt<T>(string apiFunction, string jwtToken,
                                                                           string requestType, bool isServerless,
                                                                           T newObject = default(T),
                                                                           CancellationToken ct = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            try
            {
                if (!Settings.IsOnline())
                {
                    throw new System.Net.WebException("No Internet Connection");
                }

                var url = GetUrl(apiFunction, isServerless ? CoreApiUrl : SyncApiUrl);

                var authValue = jwtToken is not null ? new AuthenticationHeaderValue("Bearer", jwtToken) : null;
                using (var client = GetClient(authValue ?? null))
                {
                    if (isServerless)
                    {
                        client.DefaultRequestHeaders.Add(HeaderName, HeaderValue);
                    }

                    // For reference types the default null sends no body, but a value type's
                    // default, such as 0 for int, is non-null and is sent.
                    var content = newObject != null ? GetContentPost(newObject) : null;

                    // requestType is matched case-sensitively, so null, "POST" or any unlisted
                    // string sends a GET.
                    var method = requestType switch
                    {
                        "post" => HttpMethod.Post,
                        "put" => HttpMethod.Put,
                        "patch" => new HttpMethod("patch"),
                        "delete" => HttpMethod.Delete,
                        _ => HttpMethod.Get
                    };

                    var request = new HttpRequestMessage()
                    {
                        Method = method,
                        RequestUri = url,
                        Version = new Version(2, 0)
                    };
                    if (content != null)
                    {
                        request.Content = content;
                    }

                    // The client is disposed when this block ends, but the returned response stays
                    // usable because its content is buffered before the send completes.
                    response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, ct);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                if (e.Message != "No Internet Connection")
                {
                    ExceptionComponent.Report(e,
                        new Dictionary<string, object> { { "apiFunction", apiFunction }, { "requestType", requestType }, { "SyncApiUrl", SyncApiUrl } },
                        Severity.Error, nameof(SendAzureRequestWithJwt));
                }
            }
            return response;
        }

        /// <summary>
        /// A string is taken as already-serialized text and becomes the raw body, not a quoted JSON
        /// string; anything else goes through JsonComponent. Either way the body is UTF-8 with the
        /// given content type.
        /// </summary>
        private static HttpContent GetContentPost<T>(T newObject, string contentType = "application/json")
        {
            var content = newObject is string s ? s : JsonComponent.SerializeObject(newObject);
            return new StringContent(content, Encoding.UTF8, contentType);
        }

        /// <summary>
        /// Turns a response body into T, and with no Content-Type the result is default(T). A media
        /// type containing "json" is deserialized from the stream, except that T string gets the
        /// raw JSON text. Any other type is read as text and passed to Convert.ChangeType, so a
        /// text/plain body "42" with T int gives 42. Parse or conversion errors are reported and
        /// give default(T).
        /// </summary>
        private async Task<T> GetReturnObject<T>(HttpResponseMessage response)
        {
            var returnObject = default(T);
            try
            {
                if (response?.Content?.Headers?.ContentType != null)
                {
                    if (response.Content.Headers.ContentType.MediaType.Contains("json"))
                    {
                        using (var s = await response.Content.ReadAsStreamAsync())
                        using (var sr = new StreamReader(s))
                        using (var reader = new JsonTextReader(sr))
                        {
                            if (typeof(T) != typeof(string))
                            {
                                returnObject = serializer.Deserialize<T>(reader);
                            }
                            else
                            {
                                return (T)Convert.ChangeType(sr.ReadToEnd(), typeof(T));
                            }
                        }
                    }
                    else
                    {
                        return (T)Convert.ChangeType(await response.Content.ReadAsStringAsync(), typeof(T));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(response), response, Severity.Error, nameof(GetReturnObject));
            }

            return returnObject;
        }

        /// <summary>
        /// Joins base, function name and Parameter without escaping, and a null base means
        /// CoreApiUrl. For example, base "…/api/" with function "Users" and Parameter "42" gives
        /// "…/api/Users/42". A result that isn't an absolute URI makes new Uri throw.
        /// </summary>
        private Uri GetUrl(string apiFunction, string url = null)
        {
            if (url == null)
            {
                url = CoreApiUrl;
            }

            if (!string.IsNullOrWhiteSpace(this._parameter))
            {
                return new Uri(url + apiFunction.ToString() + "/" + this._parameter);
            }
            else
            {
                return new Uri(url + apiFunction.ToString());
            }
        }

        #endregion
    }

    public class BaseDevice
    {
        public string DeviceType { get; set; }
        public string Version { get; set; }
        public string OS { get; set; }
    }

    /// <summary>
    /// Adds no members to Model.BaseStatic.
    /// </summary>
    public class Week : Model.BaseStatic { }
    public class Place
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class Level
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class Gender
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class TotalTimes : Model.BaseStatic
    {
        public int value { get; set; }
    }

    /// <summary>
    /// Holds the chosen filter values. ExerciseCategory has an internal setter, so only code in
    /// this assembly can assign it, while the other properties are public.
    /// </summary>
    public class SelectedFilters
    {
        public Gender Gender { get; set; }
        public Equipment Equipment { get; set; }
        public Place Place { get; set; }
        public Level Level { get; set; }
        public ExerciseCategory ExerciseCategory { get; internal set; }
        public int GoalId { get; set; }
    }

}
