/*
 * Wraps two Xamarin.Essentials calls so that callers get text results instead of exceptions.
 * SendMessageAsync opens the platform SMS composer with the message and recipients, and returns
 * "OK" or an error text. It only opens the composer and does not report whether the user sends.
 * GetLocationCurrentAsync copies the last known location into a PrinozoGeoLocation and sets its
 * ResultText to "OK" or an error text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrineRex.Helpers
{
    public class EssentialHelpers
    {
        public static async Task<string> SendMessageAsync(List<string> recipients, string message)
        {
            string ret = "OK";
            var messageO = new SmsMessage(message, recipients);

            try
            {
                await Sms.ComposeAsync(messageO);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Sms is not supported on this device.
                ret = "Sms is not supported on this device.";
            }
            catch (Exception ex)
            {
                ret = ex.Message;
                // Other error has occurred.
            }

            return ret;
        }

        public static async Task<PrinozoGeoLocation> GetLocationCurrentAsync()
        {
            PrinozoGeoLocation ret = new PrinozoGeoLocation();

            try
            {
                // This is the cached last known fix, not a fresh reading. When it is null, no
                // catch runs, ResultText stays null and the coordinates stay 0.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    ret.ResultText = "OK";
                    ret.Latitude = location.Latitude;
                    ret.Longitude = location.Longitude;
                    // Altitude stays null when the platform gives none.
                    ret.Altitude = location.Altitude;
                }
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Handle not supported on device exception
                ret.ResultText = "Feature not supported on this device";
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                ret.ResultText = "Feature not enable on this device";
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                ret.ResultText = "Permission is required";
            }
            catch (Exception ex)
            {
                // Unable to get location
                ret.ResultText = ex.Message;
            }

            return ret;
        }
    }
}
