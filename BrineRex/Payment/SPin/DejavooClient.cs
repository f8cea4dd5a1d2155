/*
 * Posts XML-serialized requests to a remote payment service and turns its XML replies into typed
 * responses. DejavooPaymentApi is generic over the request type T and response type M. PostAsync
 * serializes T, posts it with retries on HttpRequestException, and deserializes the body into M.
 * With no internet access, or when any step throws, it returns a new empty M instead of throwing,
 * so callers must check the response fields to learn the outcome. DejavooTest shows the call
 * order: post a sale, call ParseExtData on the result, then use the parsed values for a tip
 * adjustment.
 */
using Newtonsoft.Json;
using Polly;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace BrineRex.Payment.SPin
{
    public class DejavooPaymentApi<T, M> where T : class where M : class
    {
        Newtonsoft.Json.JsonSerializer _serializer = new Newtonsoft.Json.JsonSerializer();
        HttpClient dejavooHttpClient = new HttpClient();
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Kept as a field so the catch block can inspect the last reply body; it is shared by
        /// every call made on the same instance.
        /// </summary>
        string responseString;

        public DejavooPaymentApi()
        {
            // Endpoint names passed to PostAsync are resolved against this base, which ends in a
            // slash, so a name such as Transaction is appended to its path.
            dejavooHttpClient.BaseAddress = new Uri("https://spinpos.net/spin/");
            // When App.TerminalIpAddress equals one of these two values, a second host is used
            // instead.
            if (App.TerminalIpAddress == "2512801" || App.TerminalIpAddress == "2512802")
            {
                dejavooHttpClient.BaseAddress = new Uri("https://test.spinpos.net/spin/");
            }
        }
        public M GetResponseInstance()
        {
            // M needs a public parameterless constructor, or Activator.CreateInstance throws here,
            // including inside the catch block.
            return (M)Activator.CreateInstance(typeof(M));
        }


        public async Task<M> PostAsync(string endpoint, T postObject)
        {
            var xml = SPinXmlHelpers.SerializeToXmlString<T>(postObject);
            var content = new StringContent(xml, Encoding.UTF8, "application/xml");

            try
            {
                // Without internet access no request is sent and the caller gets an empty M.
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    // Cleared before sending so the catch block cannot match on a reply left over
                    // from an earlier call.
                    responseString = string.Empty;
                    // Polly retries only on HttpRequestException, three times with two seconds
                    // between tries, so a failing post is attempted up to four times in total. A
                    // reply with an error status code does not throw, so it is read and
                    // deserialized like any other.
                    using (HttpResponseMessage responseMessage = await Policy
                    .Handle<HttpRequestException>()
                    .WaitAndRetryAsync(
                    3,
                    retryCount =>
                    {
                        return TimeSpan.FromSeconds(2);
                    })
                    .ExecuteAsync<HttpResponseMessage>(async () =>
                    {
                        return await dejavooHttpClient.PostAsync(endpoint, content);
                    }))
                    {
                        responseString = await responseMessage.Content.ReadAsStringAsync();
                        var response = SPinXmlHelpers.DeserializeFromXmlString<M>(responseString);
                        return response;
                    }
                }
                else
                {
                    return GetResponseInstance();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a deserialization error, ends here with an empty M. One
                // case is set apart: if the request was a Sale and the raw reply already contained
                // ResultCode 0, an xmp result is returned with ResultCode 0 and a message saying
                // the transaction was approved but its data could not be read.
                var instance = GetResponseInstance();
                if (xml.Contains("<TransType>Sale</TransType>") && responseString.Contains("<ResultCode>0</ResultCode>"))
                {
                    if (instance.GetType() == typeof(Payment.SPin.xmp))
                    {
                        var instSpin = instance as Payment.SPin.xmp;
                        instSpin.response = new response() { ResultCode = 0 };
                        instSpin.response.Message = "Transaction Approved. Return Data Error";
                        return instance;
                    }

                }
                return instance;
            }
        }

    }

    /// <summary>
    /// Sample sequence: a 7.00 credit sale, ParseExtData to fill Amount and AcntLast4, then a 3.50
    /// tip adjustment that refers back to the sale by TransNum, RefId, Amount and AcntLast4.
    /// </summary>
    public class DejavooTest
    {
        public static async void RunTest()
        {

            var t = new Sale.request("YOUR_AUTH_TOKEN", "YOUR_REGISTER_ID", SPinPaymentType.Credit.ToString(), SPinTransType.Sale.ToString(), "132", 7.00M)
            {
                PrintReceipt = SPinPrintReceipt.Both.ToString(),
            };

            var api = new DejavooPaymentApi<Sale.request, xmp>();
            var result = await api.PostAsync("Transaction", t);
            // Must run before the tip adjustment is built, since Amount and AcntLast4 are set only
            // by ParseExtData.
            result.response.ParseExtData();

            var m = new BrineRex.Payment.SPin.TipAdjust.request("YOUR_AUTH_TOKEN", "YOUR_REGISTER_ID", result.response.TransNum, result.response.RefId, result.response.Amount, 3.50M, result.response.AcntLast4, "TipAdjust");
            var tipAdjustApi = new DejavooPaymentApi<BrineRex.Payment.SPin.TipAdjust.request, xmp>();
            await tipAdjustApi.PostAsync("Transaction", m);



        }

    }
}
