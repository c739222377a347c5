/*
 * Marks events as viewed on the server, either one at a time or as a batch, using PUT requests
 * whose replies are not read. The caller learns of the outcome only through EnsureSuccessAsync.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    public class EventsClient : ClientBase
    {
        public EventsClient(string apiRoot = "http://localhost:59229/") : base(apiRoot) { }
        public EventsClient(HttpMessageHandler handler, bool disposeHandler = true, string apiRoot = "http://localhost:59229/") : base(handler, disposeHandler, apiRoot) { }

        public virtual async Task MarkViewedAsync(Guid siteId, Guid sourceId, string eventId)
        {
            // All three identifiers ride in the query string, and the body is a JSON null.
            var response = await HttpClient.PutAsJsonAsync($"api/dashboard/v1/mobile/Events/MarkViewed?siteId={EncodeParam(siteId)}&sourceId={EncodeParam(sourceId)}&eventId={EncodeParam(eventId)}", (string)null);
            await this.EnsureSuccessAsync(response);
        }

        public virtual async Task MarkManyViewedAsync(Guid siteId, Guid sourceId, string[] eventIds)
        {
            // Here the event ids travel as a JSON array in the body instead of in the query.
            var response = await HttpClient.PutAsJsonAsync($"api/dashboard/v1/mobile/Events/MarkManyViewed?siteId={EncodeParam(siteId)}&sourceId={EncodeParam(sourceId)}", eventIds);
            await this.EnsureSuccessAsync(response);
        }
    }
}
