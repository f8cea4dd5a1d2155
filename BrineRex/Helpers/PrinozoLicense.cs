/*
 * Registers a device with a licence web API and reports licence validity. RegisterDevice posts a
 * JSON LicenseRequestDto to the License endpoint on a background task. It stores the response
 * body, or the exception message, in ResponseMessage, so callers must await the returned task
 * before reading it. ValidateDeviceAsync makes no request and returns a validated result that
 * expires 20 days from now.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using Newtonsoft.Json;

namespace BrineRex.Helpers
{
    public class PrinozoLicense
    {
        private Uri baseAddress;
        public string ResponseMessage { get; set; }

        public PrinozoLicense()
        {
            baseAddress = new Uri("http://www.posvendor.example/api/");
        }

        public Task RegisterDevice(string deviceId, string ipAddress)
        {
            return Task.Run(
                async () =>
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.BaseAddress = baseAddress;
                        httpClient.DefaultRequestHeaders.Accept.Clear();
                        httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                        // Licence fields are reused here: the IP address goes in BusinessAddress,
                        // the device id in SerialNo, and fixed placeholder text fills the rest.
                        // NullValueHandling.Ignore leaves null properties out of the JSON.
                        HttpContent c = new StringContent(JsonConvert.SerializeObject(new LicenseRequestDto()
                        {
                            BusinessAddress = ipAddress, BusinessName= "New Mobile", Email  ="n/a", ExpireDate = DateTime.Today, Phone = "n/a ", SerialNo = deviceId
                        }, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), Encoding.UTF8, "application/json");

                        try
                        {
                            // "License" is appended to the base path, which ends in "/". A
                            // non-success status raises no exception here, so its body is stored
                            // just like a success.
                            var result = await httpClient.PostAsync("License", c);

                            var E = await result.Content.ReadAsStringAsync();

                            ResponseMessage = E;
                        }
                        catch (Exception e)
                        {
                            ResponseMessage = e.Message;
                        }
                    }
                }
            );
        }

        public Task<LicenseValidation> ValidateDeviceAsync(string deviceId, string businessName = null)
        {
            return Task.Run(() => new LicenseValidation() { IsValidated = true, ExpireDate = DateTime.Now.AddDays(20)
                });
        }
    }

    public class LicenseValidation
    {
        public LicenseValidation()
        {
            // ExpireDate defaults to yesterday, so a new instance reads as already expired until
            // it is set.
            this.ExpireDate = DateTime.Today.AddDays(-1);
        }
        public bool IsValidated { get; set; }
        public DateTime ExpireDate { get; set; }
    }
}
