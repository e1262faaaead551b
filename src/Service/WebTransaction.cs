/*
 * Calls the platform's HTTP API. The constructor parses the launch query string into UdmUnit
 * settings and PaymentValues. Each public method then builds a URL and sends it through Call,
 * which adds the API key, sends PaymentValues as the body when asked, and returns null on any
 * failure. PaymentValues is the shared state: CheckVersion and GetInvoiceAmount fill it from
 * answers, the Send methods post it back, and every failure leaves its message there. Url needs
 * the Token and Uid that the constructor sets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using PelraRex;
using PelviNix.Models;

namespace PelviNix.Service
{
    /// <summary>
    /// Talks to the platform's HTTP API for the order and the installation named by the launch
    /// parameters. A call that fails or is refused sets PaymentValues.ErrorDescription and returns
    /// false.
    /// </summary>
    public class WebTransaction
    {
        /// <summary>
        /// One client serves every instance; Call disposes only each request and response.
        /// </summary>
        private static readonly HttpClient Client = new();
        /// <summary>
        /// IncludeFields makes System.Text.Json write public fields as well as properties, so field
        /// members of PaymentValues reach the body.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new() {IncludeFields = true};

        private readonly string _startupPath;

        public PaymentValues PaymentValues;

        /// <summary>
        /// The address CheckVersion asked.
        /// </summary>
        public Uri RcVersion { get; private set; } = new(UdmUnit.ApiUrlBase);

        public WebTransaction(string startupPath)
        {
            _startupPath = startupPath;
            // Starts from cleared values before the launch parameters fill Oturum and the two
            // flags.
            PaymentValues.Clear();

            // ExeParams is a query string such as "token=ORD-1&method=satis", as JobTests passes
            // it. Missing keys become empty strings, while a missing api or exe keeps UdmUnit's
            // current value.
            var exeParams = HttpUtility.ParseQueryString(UdmUnit.ExeParams);
            UdmUnit.Token = exeParams["token"] ?? "";
            UdmUnit.Uid = exeParams["uid"] ?? "";
            UdmUnit.MethodReq = exeParams["method"] ?? "";
            PaymentValues.Oturum = exeParams["oturum"] ?? "";
            UdmUnit.ApiUrlBase = exeParams["api"] ?? UdmUnit.ApiUrlBase;
            UdmUnit.ApiUrlExe = exeParams["exe"] ?? UdmUnit.ApiUrlExe;
            // JobTests runs method=gunsonu as the end-of-day job and method=eknusha as the copy
            // slip; any other method, such as satis, leaves both flags false.
            PaymentValues.GunSonuIstek = UdmUnit.MethodReq == "gunsonu";
            PaymentValues.SlipType = UdmUnit.MethodReq == "eknusha";
        }

        public async Task<bool> CheckVersion()
        {
            // Set before the call so that RcVersion shows the address asked even when the call
            // fails, as VersionUnreachable_EndsWithoutAPayment checks.
            RcVersion = new Uri(UdmUnit.ApiUrlBase + UdmUnit.ApiUrlCheckVersion);
            var answer = await Call(HttpMethod.Get, RcVersion.AbsoluteUri, false);
            if (answer == null)
                return false;

            // A missing or null version field becomes an empty string, and the call still counts
            // as a success.
            PaymentValues.Version = Text(answer.Value, "version");
            return true;
        }

        public bool ValidVersion()
        {
            // The running program's own assembly file in the startup folder; its file version is
            // compared with the one the platform returned.
            var file = Path.Combine(_startupPath, AppDomain.CurrentDomain.FriendlyName + ".dll");
            return new VersionInfo(FileVersionInfo.GetVersionInfo(file)).Equals(PaymentValues.Version);
        }

        public async Task<bool> CheckAppState()
        {
            // Success means only a 2xx status; Parse never yields null, so even an empty or
            // non-JSON 2xx body counts.
            return await Call(HttpMethod.Get, Url(UdmUnit.ApiUrlCheckApp, false), false) != null;
        }

        public async Task<bool> ActivateApp()
        {
            // POST with PaymentValues as the body, since body defaults to true.
            return await Call(HttpMethod.Post, Url(UdmUnit.ApiUrlActivateApp, false)) != null;
        }

        public async Task<bool> GetInvoiceAmount()
        {
            // GET without a body; the URL has the form ApiUrlBase + ApiUrlCheckInvoice +
            // "/ORD-1?uid=POS-7".
            var order = await Call(HttpMethod.Get, Url(UdmUnit.ApiUrlCheckInvoice, true), false);
            if (order == null)
                return false;

            // All four fields are kept as text; absent fields become "", which GetEditHex keeps
            // empty in PayRequest.
            PaymentValues.Amount = Text(order.Value, "amount");
            PaymentValues.PaymentType = Text(order.Value, "paymentType");
            PaymentValues.InsCount = Text(order.Value, "insCount");
            PaymentValues.SeqNo = Text(order.Value, "seqNo");
            return true;
        }

        public async Task<bool> SendPayment()
        {
            return await Call(HttpMethod.Post, Url(UdmUnit.ApiUrlSendResult, true)) != null;
        }

        public async Task<bool> SendReject()
        {
            // DELETE carries PaymentValues; the platform replacement keeps its ErrorCode and
            // ErrorDescription as the order's reject.
            return await Call(HttpMethod.Delete, Url(UdmUnit.ApiUrlSendReject, true)) != null;
        }

        public async Task<bool> SendPut()
        {
            // PUT reports an error without closing the order; the replacement stores it as
            // lastError.
            return await Call(HttpMethod.Put, Url(UdmUnit.ApiUrlSendPut, true)) != null;
        }

        public async Task<bool> SendDaylight()
        {
            // No token segment: the end-of-day call is keyed only by uid.
            return await Call(HttpMethod.Post, Url(UdmUnit.ApiUrlDaylight, false)) != null;
        }

        private static string Url(string path, bool order)
        {
            // With token "ORD 1" and uid "POS-7", order=true yields base + path +
            // "/ORD%201?uid=POS-7", while order=false drops the token segment. Both values are
            // escaped.
            return UdmUnit.ApiUrlBase + path + (order ? "/" + Uri.EscapeDataString(UdmUnit.Token) : "") +
                   "?uid=" + Uri.EscapeDataString(UdmUnit.Uid);
        }

        private static string Text(JsonElement answer, string name)
        {
            // Returns "" when the answer is not an object (such as Parse's default element), lacks
            // the name, or holds JSON null. Strings come back unquoted and numbers as their raw
            // text, so 1250 and "1250" both give "1250".
            return answer.ValueKind == JsonValueKind.Object && answer.TryGetProperty(name, out var value) &&
                   value.ValueKind != JsonValueKind.Null
                ? value.ToString()
                : "";
        }

        private static JsonElement Parse(string text)
        {
            try
            {
                // Empty or non-JSON text throws JsonException, which yields a default element of
                // kind Undefined that Text treats as having no fields.
                return JsonSerializer.Deserialize<JsonElement>(text);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// Sends one call with the API key, and PaymentValues as its body when body is true. Returns
        /// the answer, or null after setting ErrorDescription from the answer's message.
        /// </summary>
        private async Task<JsonElement?> Call(HttpMethod method, string url, bool body = true)
        {
            try
            {
                using var request = new HttpRequestMessage(method, url);
                request.Headers.Add("X-Api-Key", UdmUnit.ApiKey);
                if (body)
                    request.Content = JsonContent.Create(PaymentValues, options: Json);

                using var response = await Client.SendAsync(request);
                // The body is read before the status check so that a failed answer's message can
                // be used.
                var answer = Parse(await response.Content.ReadAsStringAsync());
                if (response.IsSuccessStatusCode)
                    return answer;

                var message = Text(answer, "message");
                // Prefers the answer's message field, such as the replacement's "Siparis
                // Bulunamadi: NONE", and falls back to the HTTP reason phrase.
                PaymentValues.ErrorDescription = message.Length > 0 ? message : response.ReasonPhrase ?? "";
            }
            catch (Exception e)
            {
                // Transport errors such as a refused connection end here, and their message
                // becomes ErrorDescription.
                PaymentValues.ErrorDescription = e.Message;
            }

            return null;
        }
    }
}
