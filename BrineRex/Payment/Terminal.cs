/*
 * Sends one JSON request to a terminal over a raw TCP socket and reads back its JSON reply.
 * ExecuteAsync serializes the request and writes it, then reads in two passes with fixed waits,
 * since the terminal may send more than one JSON object. The collected text is made into a JSON
 * array and only its first element is returned. A reply that cannot be parsed gives null, while a
 * failed connection throws.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BrineRex.Payment
{
    class Terminal<Req, Rsp>
        where Req : class
        where Rsp : class
    {
        internal async Task<Rsp> ExecuteAsync(Req req, string terminalIP, int port)
        {
            var jsonInput = JsonConvert.SerializeObject(req, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented });
            string returnData = string.Empty;

            using (var client = new Sockets.Plugin.TcpSocketClient())
            {
                byte[] readBuffer = Encoding.UTF8.GetBytes(jsonInput);
                // Each of the two reads takes at most 32768 bytes.
                long size = 32768;

                byte[] readBuffer2 = new byte[size];
                byte[] readBuffer3 = new byte[size];
                try
                {
                    await client.ConnectAsync(terminalIP, port);
                }
                catch (Exception)
                {
                    // The connection error is replaced by a plain exception with a fixed message,
                    // and the original exception is not kept.
                    throw new Exception("Unable to connect to Terminal");
                }
                await client.WriteStream.WriteAsync(readBuffer, 0, readBuffer.Length);
                await client.WriteStream.FlushAsync();

                // The first read waits for data; the 3.5-second pause after it gives the terminal
                // time to send any further part.
                var byteCount = await client.ReadStream.ReadAsync(readBuffer2, 0, readBuffer2.Length);

                await Task.Delay(3500);
                returnData += Encoding.UTF8.GetString(readBuffer2, 0, byteCount);
                await client.ReadStream.FlushAsync();
                var readTask2 = client.ReadStream.ReadAsync(readBuffer3, 0, readBuffer3.Length);
                // The second read gets one second; if nothing arrives in time the count is 0 and
                // that pass adds no text.
                var byteCount2 = await Task.WhenAny(readTask2, Task.Delay(1000)) == readTask2 ? await readTask2 : 0;
                await Task.Delay(1000);
                returnData += Encoding.UTF8.GetString(readBuffer3, 0, byteCount2);

                await client.DisconnectAsync();
            }
            // Back-to-back objects are joined with commas, so "{a}\r\n{b}" becomes "{a},{b}" and,
            // once wrapped in brackets, parses as a two-item list.
            returnData = returnData.Replace("}\r\n{", "},{").Replace("}\n{", "},{").Replace("}{", "},{");
            try
            {
                var objResponse = JsonConvert.DeserializeObject<System.Collections.Generic.List<Rsp>>("[" + returnData + "]");
                // An empty reply becomes "[]", so FirstOrDefault also returns null in that case.
                return objResponse.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }


        }

    }
}
