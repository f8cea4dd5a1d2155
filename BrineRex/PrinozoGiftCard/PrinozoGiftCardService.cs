using BrineRex.GiftCard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BrineRex.PrinozoGiftCard
{
    /// <summary>
    /// Client of the centralized gift-card system, served under CentralGiftCards/ of the store server
    /// (App.ServerURL). It signs every request with its own Basic account
    /// (App.CentralizedGiftCardSystemUserName/Password), not the store's token, so it keeps its own
    /// HttpClient instead of the shared App.httpClient that PrinozoApi uses; disposing the service
    /// disposes that client.
    /// </summary>
    public class PrinozoGiftCardService : IDisposable
    {
        readonly HttpClient client;

        public PrinozoGiftCardService()
        {
            client = new HttpClient();
            try
            {
                client.BaseAddress = new Uri(App.ServerURL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(App.CentralizedGiftCardSystemUserName + ":" + App.CentralizedGiftCardSystemPassword)));
            }
            catch (Exception)
            {
                // Without a server address every call below fails; AuthenticateAsync reports false.
            }
        }

        /// <summary>
        /// True when the service accepts the account. Any failure, including no connection, is false.
        /// </summary>
        public async Task<bool> AuthenticateAsync()
        {
            try
            {
                return await GetAsync<bool?>("CentralGiftCards/authenticate") == true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The card with its Balance, or null for an unknown card.
        /// </summary>
        public async Task<GiftCard> GetGiftCardBalanceAsync(string cardNumber)
        {
            return await GetAsync<GiftCard>($"CentralGiftCards/{cardNumber}");
        }

        /// <summary>
        /// The card with its Transactions, or null for an unknown card.
        /// </summary>
        public async Task<GiftCard> GetGiftCardTransactionsAsync(string cardNumber)
        {
            return await GetAsync<GiftCard>($"CentralGiftCards/{cardNumber}");
        }

        /// <summary>
        /// Activates or reloads a card with the transactions it carries; returns the card with its new
        /// balance, or null when the service refuses them.
        /// </summary>
        public async Task<GiftCard> PostSingleGiftCardAsync(GiftCard giftCard)
        {
            return await PostAsync<GiftCard>("CentralGiftCards", giftCard);
        }

        /// <summary>
        /// Records one transaction (a negative Amount redeems); returns the card with its new balance,
        /// or null when the service refuses it (unknown card, balance too low).
        /// </summary>
        public async Task<GiftCard> PostGiftCardTransactiondAsync(GiftCardTran giftCardTran)
        {
            return await PostAsync<GiftCard>("CentralGiftCards/transactions", giftCardTran);
        }

        /// <summary>
        /// The eCard designs the service offers.
        /// </summary>
        public async Task<IEnumerable<GiftCardTemplate>> NacGetGiftCardTemplates()
        {
            return await GetAsync<List<GiftCardTemplate>>("CentralGiftCards/templates");
        }

        /// <summary>
        /// A link that adds the card to a phone wallet, or null when the service gives none.
        /// </summary>
        public async Task<string> NacGetCard4Wallet(NacWalletRequest request)
        {
            return await PostAsync<string>("CentralGiftCards/wallet", request);
        }

        /// <summary>
        /// The reply read as T, or default(T) when the service answers with an error status.
        /// </summary>
        async Task<T> GetAsync<T>(string endpoint)
        {
            var response = await client.GetAsync(endpoint);
            return await ReadAsync<T>(response);
        }

        async Task<T> PostAsync<T>(string endpoint, object postObject)
        {
            HttpContent content = new StringContent(JsonConvert.SerializeObject(postObject, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateTimeZoneHandling = DateTimeZoneHandling.Unspecified }), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(endpoint, content);
            return await ReadAsync<T>(response);
        }

        async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
