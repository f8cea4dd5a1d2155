/*
 * Wraps JSON calls over HTTP for one payload type T, sharing the static App.httpClient that each
 * construction prepares with the current ServerURL, a JSON Accept header and a Basic authorization
 * token. GET and DELETE turn the body into T and, when offline, failing or given a null body,
 * return an empty T instead of throwing. POST and PUT return the response text; POST and the PUT
 * with a body mark offline and exception cases with a leading "::::". Requests go out only when
 * Xamarin.Essentials reports internet access, and GET, the bodiless PUT and DELETE retry on
 * HttpRequestException.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using Newtonsoft.Json;
using Polly;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrineRex.Helpers
{
    public class PrinozoApi<T> where T : class
    {
        /// <summary>
        /// GetAsync reuses this to read the response stream straight into T with default settings,
        /// unlike PostAsync and PutAsync, which set their own options.
        /// </summary>
        private JsonSerializer _serializer;
        /// <summary>
        /// Set only when the constructor's client setup throws, for example when ServerURL is not a
        /// valid absolute URI; the request methods neither read nor set it.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Holds the URI only when this instance assigned the client's BaseAddress; otherwise it
        /// stays null.
        /// </summary>
        readonly Uri baseAddress;

        public PrinozoApi()
        {
            _serializer = new JsonSerializer();

            try
            {
                // A client's BaseAddress can't change after its first request: a changed ServerURL gets a new client.
                if (App.httpClient == null || (App.httpClient.BaseAddress != null && App.httpClient.BaseAddress.OriginalString != App.ServerURL))
                {
                    App.httpClient = new HttpClient();
                }

                // Assigns the address only to a client that has none yet, which is either a new
                // client or one whose earlier assignment threw.
                if (App.httpClient != null && App.httpClient.BaseAddress==null )
                {
                    baseAddress = new Uri(App.ServerURL);
                    App.httpClient.BaseAddress = baseAddress;
                }

                // The headers are rebuilt on every construction, so a changed App.Token reaches
                // later requests on the shared client, including requests from instances built
                // earlier.
                App.httpClient.DefaultRequestHeaders.Accept.Clear();
                App.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                App.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", App.Token);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Gives the empty fallback value; T must be string or have a public parameterless
        /// constructor, or Activator.CreateInstance throws. For List&lt;SaleOrderDto&gt; this is an
        /// empty list, so callers can call Any() without a null check.
        /// </summary>
        public T GetInstance()
        {
            // string has no parameterless constructor; its empty value is "".
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : (T)Activator.CreateInstance(typeof(T));
        }

        /// <summary>
        /// Returns an empty T when offline, when the client has no BaseAddress, on any exception,
        /// or when the body deserializes to null. EnsureSuccessStatusCode turns a non-2xx status
        /// into an exception, so an error response also ends as an empty T, and the caller can't
        /// tell it from an empty result.
        /// </summary>
        public async Task<T> GetAsync(string endpoint)
        {
            string jsonResult = string.Empty;

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet && App.httpClient.BaseAddress != null)
                {                    
                    // The retries go on the client checked here: one made meanwhile (the activity started anew) has no BaseAddress yet, and a request would keep it from taking one.
                    var client = App.httpClient;
                    // Two retries 2 seconds apart allow at most three attempts before the last
                    // HttpRequestException reaches the catch; a non-success status doesn't throw
                    // here and is not retried.
                    var policy = Policy
                                 .Handle<HttpRequestException>()
                                 .WaitAndRetryAsync(2, retryCount => TimeSpan.FromSeconds(2));

                    var response = await policy.ExecuteAsync(async () =>
                    {
                        return await client.GetAsync(endpoint);
                    });

                    response.EnsureSuccessStatusCode();

                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        using (var sr = new StreamReader(stream))
                        using (var reader = new JsonTextReader(sr))

                        {
                            T result = _serializer.Deserialize<T>(reader);

                            if (result != null)
                                return result;
                            else
                                return GetInstance();
                        }
                    }
                }
                else
                {
                    return GetInstance();
                }
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
                return GetInstance();
            }
        }

        /// <summary>
        /// Serialization leaves out nulls, keeps dates without time-zone conversion and runs before
        /// the try, so its exceptions reach the caller. Only 201 Created returns the bare body; any
        /// other status, offline state or exception returns text starting with "::::".
        /// </summary>
        public async Task<string> PostAsync(string endpoint, T postObject)
        {
            HttpContent content = new StringContent(JsonConvert.SerializeObject(postObject, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateTimeZoneHandling = DateTimeZoneHandling.Unspecified }), Encoding.UTF8, "application/json");

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    HttpResponseMessage responseMessage = await App.httpClient.PostAsync(endpoint, content);
                    var res = await responseMessage.Content.ReadAsStringAsync();

                    if (responseMessage.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        return res;
                    }
                    else
                    {
                        return "::::" + res;
                    }
                }
                else
                {
                    return ":::: PRINOZO couldn't connect to the internet";
                }

            }
            catch (Exception ex)
            {
                return "::::" + ex.Message;
            }
        }


        /// <summary>
        /// Serializes the body the same way as PostAsync, but returns the response body unmarked
        /// for any status, success or error; only the offline and exception cases get the "::::"
        /// prefix.
        /// </summary>
        public async Task<string> PutAsync(string endpoint, T postObject)
        {
            HttpContent content = new StringContent(JsonConvert.SerializeObject(postObject, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateTimeZoneHandling = DateTimeZoneHandling.Unspecified }), Encoding.UTF8, "application/json");
            
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    HttpResponseMessage responseMessage = await App.httpClient.PutAsync(endpoint, content);
                    return await responseMessage.Content.ReadAsStringAsync();
                }
                else
                {
                    return ":::: PRINOZO couldn't connect to the internet";
                }

            }
            catch (Exception ex)
            {
                return "::::" + ex.Message;
            }
        }

        /// <summary>
        /// Sends a PUT with no body, retried three times 2 seconds apart (up to four attempts); the
        /// status code isn't checked, and its offline and exception messages carry no "::::"
        /// prefix.
        /// </summary>
        public async Task<string> PutAsync(string endpoint)
        {
            var policy = Policy
                         .Handle<HttpRequestException>()
                         .WaitAndRetryAsync(3, retryCount => TimeSpan.FromSeconds(2));
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    HttpResponseMessage responseMessage = await policy.ExecuteAsync(async () =>
                    {
                        return await App.httpClient.PutAsync(endpoint, null);
                    });

                    return await responseMessage.Content.ReadAsStringAsync();
                }
                else
                {
                    return "PRINOZO couldn't connect to the internet";
                }

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Runs on a thread-pool task, retries like the bodiless PutAsync and reads the body
        /// whatever the status; a body that isn't valid JSON for T throws inside and, like offline
        /// state, yields an empty T.
        /// </summary>
        public async Task<T> DeleteAsync(string endpoint)
        {
            return await Task.Run(async () =>
            {
                string jsonResult = string.Empty;

                try
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        var policy = Policy
                                     .Handle<HttpRequestException>()
                                     .WaitAndRetryAsync(3, retryCount => TimeSpan.FromSeconds(2));

                        var response = await policy.ExecuteAsync(async () =>
                        {
                            return await App.httpClient.DeleteAsync(endpoint);
                        });

                        jsonResult = await response.Content.ReadAsStringAsync();

                        var results = JsonConvert.DeserializeObject<T>(jsonResult);
                        if (results != null)
                            return results;
                        else
                            return GetInstance();
                    }
                    else
                    {
                        return GetInstance();
                    }
                }
                catch (Exception ex)
                {
                    var errorMessage = ex.Message;
                    return GetInstance();
                }
            });
        }

    }
}
