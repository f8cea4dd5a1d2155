/*
 * Sends card-terminal commands as JSON POST requests over HTTPS and turns the JSON replies into
 * typed response objects. Each call method follows the same steps. It serializes the request,
 * builds an HttpClient on the shared handler aimed at port 8000 of the given address, adds a JSON
 * Accept header and Basic authorization, and posts to its own endpoint. A non-success status or a
 * thrown exception is never passed up to the caller. Either one becomes a response whose error
 * field holds a short label and whose message holds the status or exception text. Dispose releases
 * the shared handler.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrineRex.Payment.Teamsable
{
	public class TeamsableApi : IDisposable
	{
		/// <summary>
		/// Created once in the constructor and passed to every HttpClient that the call methods
		/// build.
		/// </summary>
		private HttpClientHandler handler;

		public TeamsableApi()
		{
			handler = new HttpClientHandler()
			{
				ServerCertificateCustomValidationCallback =
					(request, cert, chain, errors) => true
			};
		}

		public async Task<PaymentResponse> SaleApiCall(string serverIp, PaymentRequest request)
		{
			// Default-value omission also drops false booleans and zero numbers. A sale request
			// with IncludeTechFee set to false therefore sends no IncludeTechFee field at all.
			var jsonRequest = JsonConvert.SerializeObject(request, Formatting.None,
				new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore, // Leave NULL values out of the serialized JSON
					DefaultValueHandling = DefaultValueHandling.Ignore, // Leave default values out of the serialized JSON
					MissingMemberHandling = MissingMemberHandling.Ignore // Ignore any missing members and do not throw an exception
				});

			using (HttpClient client = new HttpClient(handler))
			{
				// The trailing slash matters. Without it, the relative path given to PostAsync
				// would replace the "transaction" segment instead of being appended after it.
				client.BaseAddress = new Uri($@"https://{serverIp}:8000/api/transaction/");

				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(
					new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

				var authenticationString = "<username>:<password>";

				// The Basic scheme sends the user and password joined by a colon, encoded as ASCII
				// bytes and then as Base64.
				var bytArray = Encoding.ASCII.GetBytes(authenticationString);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytArray));
				StringContent stringContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

				try
				{
					// "sale/emv" resolves against BaseAddress, so the request goes to
					// .../api/transaction/sale/emv.
					HttpResponseMessage response = await client.PostAsync($"sale/emv", stringContent);

					if (response.IsSuccessStatusCode)
					{
						string responseData = await response.Content.ReadAsStringAsync();

						// On a success status, the body is deserialized with default settings and
						// returned as received, including the terminal's own error and message
						// fields.
						PaymentResponse paymentResponse = JsonConvert.DeserializeObject<PaymentResponse>(responseData);
						return paymentResponse;
					}
					else
					{
						// StatusCode.ToString gives the enum name. A 401 reply, for example,
						// yields message "Unauthorized" with error "POST Error".
						return new PaymentResponse() { error = "POST Error", message = response.StatusCode.ToString() };
					}
				}
				catch (Exception ex)
				{
					// Any exception thrown while posting or reading the body is caught here, so
					// network failures also come back as an ordinary response.
					return new PaymentResponse() { error = "POST Exception", message = ex.Message };
				}
			}
		}

		/// <summary>
		/// Posts to .../api/transaction/tipadjust. Its error details are nested under
		/// tipAdjustResponse rather than held at the top level.
		/// </summary>
		public async Task<TipAdjustResponse> AdjustTipApiCall(string serverIp, TipAdjustRequest request)
		{
			var jsonRequest = JsonConvert.SerializeObject(request, Formatting.None,
				new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore, // Leave NULL values out of the serialized JSON
					DefaultValueHandling = DefaultValueHandling.Ignore, // Leave default values out of the serialized JSON
					MissingMemberHandling = MissingMemberHandling.Ignore // Ignore any missing members and do not throw an exception
				});

			using (HttpClient client = new HttpClient(handler))
			{
				client.BaseAddress = new Uri($@"https://{serverIp}:8000/api/transaction/");

				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(
					new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

				var authenticationString = "<username>:<password>";

				var bytArray = Encoding.ASCII.GetBytes(authenticationString);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytArray));
				StringContent stringContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

				try
				{
					HttpResponseMessage response = await client.PostAsync($"tipadjust", stringContent);

					if (response.IsSuccessStatusCode)
					{
						string responseData = await response.Content.ReadAsStringAsync();

						TipAdjustResponse tipAdjustResponse = JsonConvert.DeserializeObject<TipAdjustResponse>(responseData);
						return tipAdjustResponse;
					}
					else
					{
						// The nested initializer writes into the details object that the
						// TipAdjustResponse constructor already created. It does not create a new
						// one, so that constructor must keep allocating it.
						return new TipAdjustResponse()
						{
							tipAdjustResponse = { error = "POST Error", errorMsg = response.StatusCode.ToString() }
						};
					}
				}
				catch (Exception ex)
				{
					return new TipAdjustResponse() { tipAdjustResponse = { error = "POST Exception", errorMsg = ex.Message } };
				}
			}
		}

		/// <summary>
		/// Posts to .../api/transaction/void. Its error details are nested under voidResponse.
		/// </summary>
		public async Task<VoidResponse> VoidApiCall(string serverIp, VoidRequest request)
		{
			var jsonRequest = JsonConvert.SerializeObject(request, Formatting.None,
				new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore, // Leave NULL values out of the serialized JSON
					DefaultValueHandling = DefaultValueHandling.Ignore, // Leave default values out of the serialized JSON
					MissingMemberHandling = MissingMemberHandling.Ignore // Ignore any missing members and do not throw an exception
				});

			using (HttpClient client = new HttpClient(handler))
			{
				client.BaseAddress = new Uri($@"https://{serverIp}:8000/api/transaction/");

				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(
					new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

				var authenticationString = "<username>:<password>";

				var bytArray = Encoding.ASCII.GetBytes(authenticationString);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytArray));
				StringContent stringContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

				try
				{
					HttpResponseMessage response = await client.PostAsync($"void", stringContent);

					if (response.IsSuccessStatusCode)
					{
						string responseData = await response.Content.ReadAsStringAsync();

						VoidResponse voidResponse = JsonConvert.DeserializeObject<VoidResponse>(responseData);

						return voidResponse;
					}
					else
					{
						// This relies on the VoidResponse constructor to have created voidResponse
						// before these fields are set.
						return new VoidResponse() { voidResponse = { error = "POST Error", errorMsg = response.StatusCode.ToString() } };
					}
				}
				catch (Exception ex)
				{
					return new VoidResponse() { voidResponse = { error = "POST Error", errorMsg = ex.Message } };
				}
			}
		}

		/// <summary>
		/// The base address here stops at /api/, so this call posts to .../api/search rather than
		/// to a transaction path.
		/// </summary>
		public async Task<SearchResponse> SearchApiCall(string serverIp, SearchRequest request)
		{
			var jsonRequest = JsonConvert.SerializeObject(request, Formatting.None,
				new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore, // Leave NULL values out of the serialized JSON
					DefaultValueHandling = DefaultValueHandling.Ignore, // Leave default values out of the serialized JSON
					MissingMemberHandling = MissingMemberHandling.Ignore // Ignore any missing members and do not throw an exception
				});

			using (HttpClient client = new HttpClient(handler))
			{
				client.BaseAddress = new Uri($@"https://{serverIp}:8000/api/");

				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(
					new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

				var authenticationString = "<username>:<password>";

				var bytArray = Encoding.ASCII.GetBytes(authenticationString);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytArray));
				StringContent stringContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

				try
				{
					HttpResponseMessage response = await client.PostAsync($"search", stringContent);

					if (response.IsSuccessStatusCode)
					{
						string responseData = await response.Content.ReadAsStringAsync();

						SearchResponse searchResponse = JsonConvert.DeserializeObject<SearchResponse>(responseData);
						return searchResponse;
					}
					else
					{
						// This relies on the SearchResponse constructor to have created
						// searchResponse before these fields are set.
						return new SearchResponse() { searchResponse = { error = "POST Error", errorMsg = response.StatusCode.ToString() } };
					}
				}
				catch (Exception ex)
				{
					return new SearchResponse() { searchResponse = { error = "POST Exception", errorMsg = ex.Message } };
				}
			}
		}

		/// <summary>
		/// Releases the handler that was created in the constructor.
		/// </summary>
		public void Dispose()
		{
			handler.Dispose();
		}
	}
}
