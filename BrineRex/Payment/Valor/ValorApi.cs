/*
 * Sends one request to the payment terminal over TCP and returns its parsed reply. ValorApiCall
 * serializes the ValorRequest to compact JSON, connects to serverIp on the shared App.TerminalPort
 * and writes the bytes. It then polls the socket in one-second steps until IsCompleteJson can
 * parse what has arrived or the pass limit is reached. Timeouts and exceptions come back as a
 * ValorResponse with STATE 1 rather than as thrown errors, and the connection is closed on every
 * path.
 */
using Newtonsoft.Json;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace BrineRex.Payment.Valor
{
    public class ValorApi
    {
        public async Task<ValorResponse> ValorApiCall(string serverIp, ValorRequest request)
        {
            // Null and default values are dropped. Every ValorRequest property is a string, so
            // only the properties that a constructor or caller set are sent.
            var requestJson = JsonConvert.SerializeObject(request, Formatting.None,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                DefaultValueHandling = DefaultValueHandling.Ignore,
                                MissingMemberHandling = MissingMemberHandling.Ignore
                            });


            var client = new TcpClient(AddressFamily.InterNetwork);

            try
            {
                // A port of 0 is treated as unset. Writing 5000 back to App.TerminalPort means
                // later calls and other readers also see 5000.
                if (App.TerminalPort == 0)
                {
                    App.TerminalPort = 5000;
                }

                // Connect to the server
                client.Connect(serverIp, App.TerminalPort);

                // Get the client stream
                NetworkStream stream = client.GetStream();

                // Send a message to the server
                byte[] data = Encoding.ASCII.GetBytes(requestJson);
                // ASCII encoding turns any non-ASCII character in the JSON, such as one in an
                // invoice number, into '?'. The reply is decoded as UTF-8 instead.
                await stream.WriteAsync(data, 0, data.Length);

                // Receive a response from the server
                int waitCount = 0;
                // The reply is gathered into a buffer that starts at 1024 bytes and grows until
                // it holds complete JSON.
                data = new byte[1024];
                int responseLength = 0;
                // A read still pending after the one-second delay is kept here and awaited on the
                // next pass, so two reads never overlap on the stream.
                Task<int> readTask = null;
                do
                {
                    if (readTask == null)
                    {
                        if (responseLength == data.Length)
                        {
                            // The buffer doubles only when earlier reads filled it exactly. For
                            // example, after 1024 bytes it becomes 2048, and the next read writes
                            // from offset 1024.
                            Array.Resize(ref data, data.Length * 2);
                        }
                        readTask = stream.ReadAsync(data, responseLength, data.Length - responseLength);
                    }
                    await Task.WhenAny(readTask, Task.Delay(1000));
                    // Every pass counts, whether or not data arrived, so a reply that arrives in
                    // many small pieces also uses up the 100-pass limit.
                    waitCount++;
                    if (readTask.IsCompleted)
                    {
                        int read = await readTask;
                        readTask = null;
                        // Zero bytes means the terminal closed the connection, and the loop stops
                        // even if the JSON is incomplete. A partial reply over 27 bytes then fails
                        // to deserialize and returns as an EXCEPTION result.
                        if (read == 0)
                        {
                            break;
                        }
                        responseLength += read;
                    }
                } while ((responseLength <= 27 || !IsCompleteJson(data, responseLength)) && waitCount < 100);

                // After 100 waits of up to a second (the customer may still be at the terminal)
                // without a reply the caller gets a TIMEOUT result with STATE 1,
                // which the service maps to an ERROR status.
                if (responseLength <= 27)
                {
                    return new ValorResponse
                    {
                        STATE = 1,
                        ERROR_CODE = "TIMEOUT",
                        ERROR_MSG = "No response from server"
                    };
                }

                string response = Encoding.UTF8.GetString(data, 0, responseLength);
                // Fields missing from the reply keep their defaults, so a reply without STATE
                // reads as STATE 0, which callers treat as success.
                return JsonConvert.DeserializeObject<ValorResponse>(response);
            }
            catch (Exception ex)
            {
                return new ValorResponse()
                {
                    STATE = 1,
                    ERROR_CODE = "EXCEPTION",
                    ERROR_MSG = ex.Message
                };
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Parses the whole buffer received so far on each pass. A fragment such as
        /// {"STATE":0,"MSG": throws JsonReaderException and returns false, so reading continues.
        /// Any other exception type reaches the caller's catch.
        /// </summary>
        private static bool IsCompleteJson(byte[] data, int length)
        {
            try
            {
                Newtonsoft.Json.Linq.JToken.Parse(Encoding.UTF8.GetString(data, 0, length));
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
