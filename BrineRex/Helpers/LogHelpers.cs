/*
 * Sends a text note to the server's Logs endpoint as a UserLogDto, stamped with the local time and
 * the terminal user's name. The request carries a Basic authorization header with App.Token, a
 * per-day "token" header derived from that token, and the device id. The work runs on a background
 * task that the caller may await or ignore.
 */
using BrineRex.Payment;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrineRex.Helpers
{
  public class LogHelpers
  {
    /// <summary>
    /// post Log via Internet
    /// </summary>
    /// <param name="notes"></param>
    /// <returns></returns>
    public static Task PostLogAsync(string notes)
    {
      // Only the PostAsync call is inside the try. An exception before it, such as a null
      // TerminalUser or an invalid ServerURL, faults the returned task instead of being swallowed.
      return Task.Run(async () =>
      {
        var newLog = new UserLogDto
        {
          Time = DateTime.Now,
          CashRegisterName = App.TerminalUser.UserName,
          Notes = notes
        };

        // "Logs" is resolved relative to this base, so a base URL without a trailing slash loses
        // its last path segment.
        var baseAddress = new Uri(App.ServerURL);

        using (var httpClient = new HttpClient())
        {
          HttpContent content = new StringContent(JsonConvert.SerializeObject(newLog, Formatting.Indented, new JsonSerializerSettings
          {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
          }), Encoding.UTF8, "application/json");
          httpClient.BaseAddress = baseAddress;
          httpClient.DefaultRequestHeaders.Accept.Clear();
          httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
          httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", App.Token);
          //--added secure token
          var ganerateKey = StringHelpers.HMACSHA1(App.Token, string.Format("{0:MM/dd/yyyy}", DateTime.UtcNow));
          httpClient.DefaultRequestHeaders.Add("token", ganerateKey);
          httpClient.DefaultRequestHeaders.Add("device", App.DeviceId);

          try
          {
            // The response is not examined; the caller cannot tell success from an HTTP error
            // status.
            var response = await httpClient.PostAsync("Logs", content);
          }
          catch
          {
            return;
          }
        }

      });
    }



  }
}
