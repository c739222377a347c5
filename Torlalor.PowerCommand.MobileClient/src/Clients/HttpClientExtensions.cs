/*
 * JSON helpers for HttpContent and HttpClient, all sharing one Newtonsoft serializer with default
 * settings. ReadAsAsync streams a response body into T and falls back to a freshly constructed T
 * when reading or parsing fails. The Post, Put and Patch helpers serialize the value as UTF-8 into
 * a memory stream, rewind it, and send it as application/json content.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    internal static class HttpClientExtensions
    {
        private static readonly JsonSerializer serializer = new JsonSerializer();

        public async static Task<T> ReadAsAsync<T>(this HttpContent content)
        {
            try
            {
                using (var s = await content.ReadAsStreamAsync())
                using (var sr = new StreamReader(s))
                using (var r = new JsonTextReader(sr))
                {
                    // Deserializes straight from the response stream without first buffering the
                    // body into a string.
                    return serializer.Deserialize<T>(r);
                }
            }
            catch (Exception)
            {
                // Any failure, such as malformed JSON, is swallowed. The body is read as text and
                // discarded, and a new T from its parameterless constructor is returned, so
                // callers get an empty model instead of an exception.
                await content.ReadAsStringAsync();
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        public async static Task<HttpResponseMessage> PostAsJsonAsync<T>(this HttpClient client, string path, T value)
        {
            using (var ms = new MemoryStream())
            {
                // leaveOpen is true, so disposing the writer flushes the JSON into ms without
                // closing it. This inner block must end before the rewind.
                using (var sw = new StreamWriter(ms, Encoding.UTF8, 8192, true))
                using (var jw = new JsonTextWriter(sw))
                {
                    serializer.Serialize(jw, value);
                }
                // Rewinds so StreamContent reads from the start; otherwise it would send an empty
                // body.
                ms.Position = 0;
                var content = new StreamContent(ms);
                content.Headers.Add("Content-Type", "application/json");
                // Awaited inside the using block so ms stays open until the request has been sent.
                return await client.PostAsync(path, content);
            }
        }

        public async static Task<HttpResponseMessage> PutAsJsonAsync<T>(this HttpClient client, string path, T value)
        {
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms, Encoding.UTF8, 8192, true))
                using (var jw = new JsonTextWriter(sw))
                {
                    serializer.Serialize(jw, value);
                }
                ms.Position = 0;
                var content = new StreamContent(ms);
                content.Headers.Add("Content-Type", "application/json");
                return await client.PutAsync(path, content);
            }
        }

        public async static Task<HttpResponseMessage> PatchAsJsonAsync<T>(this HttpClient client, string path, T value)
        {
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms, Encoding.UTF8, 8192, true))
                using (var jw = new JsonTextWriter(sw))
                {
                    serializer.Serialize(jw, value);
                }
                ms.Position = 0;
                var content = new StreamContent(ms);
                content.Headers.Add("Content-Type", "application/json");
                // PATCH is built as a raw HttpRequestMessage and sent through SendAsync. Disposing
                // the message also disposes its content.
                using (var msg = new HttpRequestMessage(new HttpMethod("PATCH"), path))
                {
                    msg.Content = content;
                    return await client.SendAsync(msg);
                }
            }
        }
    }
}
