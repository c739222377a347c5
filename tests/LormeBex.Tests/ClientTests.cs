using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;
using Xunit;

namespace LormeBex.Tests
{
    public class ClientTests
    {
        [Fact]
        public async Task OpenSendsBearerTokenAndParsesSites()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped again so
            // that HttpListener can take that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var root = $"http://127.0.0.1:{port}/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            string auth = null, path = null;
            // Accepts exactly one request, records its Authorization header and path, and answers
            // with fixed JSON. Awaiting serve before the asserts ensures both values are set.
            var serve = Task.Run(async () =>
            {
                var ctx = await listener.GetContextAsync();
                auth = ctx.Request.Headers["Authorization"];
                path = ctx.Request.Url.AbsolutePath;
                var body = Encoding.UTF8.GetBytes("[{\"Status\":4,\"Sites\":[{\"Id\":\"5f1c2a52-8f3e-4bb4-9a43-5b8f6ab0a001\",\"Name\":\"North Plant\",\"Status\":4,\"Address\":{\"City\":\"Fridley\",\"Latitude\":45.08}}]}]");
                ctx.Response.ContentType = "application/json";
                await ctx.Response.OutputStream.WriteAsync(body);
                ctx.Response.Close();
            });

            var service = Client.Open(new APIEnvironmentSettings(root, "client", "tenant", "https://signout.example"), "token-1");
            var sites = await service.Sites.GetAllAsync();
            await serve;

            Assert.Equal("Bearer token-1", auth);
            Assert.Equal("/api/dashboard/v1/mobile/Sites/All", path);
            var site = sites.Single().Sites.Single();
            Assert.Equal(OperationalStatus.Fault, site.Status);
            Assert.Equal("North Plant", site.Name);
            // The 45.08 in the JSON must come back as exactly the decimal 45.08.
            Assert.Equal(45.08m, site.Address.Latitude);
        }

        [Fact]
        public void ExerciseScheduleTakesTheFirstMatchingDayFromToday()
        {
            var today = DateTime.Now.DayOfWeek;
            // The modulo wraps Saturday (6) to Sunday (0).
            var tomorrow = (DayOfWeek)(((int)today + 1) % 7);

            // Asking for today's weekday at 06:30:59 must give today at 06:30, not next week, and
            // the seconds are dropped. Properties[0] holds the date and Properties[1] the repeat
            // type as an int.
            var same = (DateTime)ArrowCommands.ExerciseSchedule(today, new TimeSpan(6, 30, 59), ExerciseRepeatType.Weekly).Properties[0].Value;
            var next = ArrowCommands.ExerciseSchedule(tomorrow, new TimeSpan(6, 30, 0), ExerciseRepeatType.Monthly);

            Assert.Equal(DateTime.Today.AddHours(6).AddMinutes(30), same);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(6).AddMinutes(30), next.Properties[0].Value);
            Assert.Equal("SetExerciseSchedule", next.CommandString);
            Assert.Equal((int)ExerciseRepeatType.Monthly, next.Properties[1].Value);
        }
    }
}
