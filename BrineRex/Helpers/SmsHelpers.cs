/*
 * Sends one SMS through the server's SmsService endpoint, with the business name appended as a
 * signature. A failure is shown as a toast instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex.Helpers
{

  public class SmsHelpers
  {
     /// <summary>
     /// The body becomes content, a blank line, the business name and a newline; for example,
     /// "Ready" becomes "Ready\n\n&lt;BusinessName&gt;\n". Only phone and content are used to build
     /// the message.
     /// </summary>
     public static async Task SendSmsViaServerAsync(string recipient, string phone, string content)
    {
      IDeviceInfo deviceInfo = DependencyService.Get<IDeviceInfo>();
      var smsList = new List<SmsMessageDto>();
      smsList.Add(new SmsMessageDto
                    {
                        ToPhone = phone,
                        MessageBody = content+ "\n\n"+App.BusinessName +"\n"
                     });


      var prinozoApi = new PrinozoApi<List<SmsMessageDto>>();
      try
      {
        var responseStr =  await prinozoApi.PostAsync("SmsService", smsList);

        await Task.Delay(1000); //wait a second for server to do work
      }
      catch (Exception e)
      {
        // The catch covers both the post and the delay. If no IDeviceInfo is registered,
        // deviceInfo is null and this call would throw from the catch.
        deviceInfo.LongToast("Unable to send SMS: " +e.Message);
      }

    }
  }
}
