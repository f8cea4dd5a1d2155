// Stand-in for Xamarin.Essentials Sms (platform part): no messaging app here, so each composed message is
// kept in Composed and raised through ComposeRequested for the host to show.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class SmsMessage
    {
        public SmsMessage(string body, IEnumerable<string> recipients)
        {
            Body = body;
            Recipients = new List<string>(recipients ?? new string[0]);
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        public static readonly List<SmsMessage> Composed = new List<SmsMessage>();

        public static event Action<SmsMessage> ComposeRequested;

        public static Task ComposeAsync(SmsMessage message)
        {
            lock (Composed)
                Composed.Add(message);
            ComposeRequested?.Invoke(message);
            return Task.CompletedTask;
        }
    }
}
