/*
 * Wraps the mobile dashboard's asset endpoints in typed async calls over the HttpClient inherited
 * from ClientBase. Each method builds a relative route, passes its arguments through EncodeParam
 * and sends one request. It then awaits EnsureSuccessAsync on the response and only after that
 * reads the body with ReadAsAsync into the model type. The two exercise-schedule methods are the
 * only ones here that touch time zones: schedules go to the server in UTC and come back to callers
 * in local time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    public class AssetsClient : ClientBase
    {
        /// <summary>
        /// Both constructors default the API root to a localhost port. The second takes a
        /// caller-supplied HttpMessageHandler and passes disposeHandler on to ClientBase.
        /// </summary>
        public AssetsClient(string apiRoot = "http://localhost:59229/") : base(apiRoot) { }
        public AssetsClient(HttpMessageHandler handler, bool disposeHandler = true, string apiRoot = "http://localhost:59229/") : base(handler, disposeHandler, apiRoot) { }

        public virtual async Task<AssetDetailModel> GetDetailAsync(Guid id)
        {
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Assets/Detail?id={EncodeParam(id)}");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<AssetDetailModel>();
        }

        public virtual async Task<AssetExerciseScheduleModel> GetExerciseScheduleAsync(Guid id)
        {
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Assets/ExerciseSchedule?id={EncodeParam(id)}");
            await this.EnsureSuccessAsync(response);
            var result = await response.Content.ReadAsStringAsync();
            // A null body result skips the conversion below and is returned as null.
            var schedule = await response.Content.ReadAsAsync<AssetExerciseScheduleModel>();

            if (schedule != null)
            {
                // Server values become local time. EndDate is optional, so a missing end stays
                // null through the null-conditional call.
                schedule.StartDate = schedule.StartDate.ToLocalTime();
                schedule.EndDate = schedule.EndDate?.ToLocalTime();
            }

            return schedule;
        }

        public virtual async Task<AssetExerciseScheduleResult> PutExerciseScheduleAsync(Guid id, AssetExerciseScheduleModel schedule)
        {
            // A null schedule skips conversion and is sent as a JSON null.
            if (schedule != null)
            {
                // Converts in place before serialization. In a UTC+2 zone, a 10:00 local start is
                // sent as 08:00.
                schedule.StartDate = schedule.StartDate.ToUniversalTime();
                schedule.EndDate = schedule.EndDate?.ToUniversalTime();
            }

            var response = await HttpClient.PutAsJsonAsync($"api/dashboard/v1/mobile/Assets/PutExerciseSchedule?id={EncodeParam(id)}", schedule);
            await this.EnsureSuccessAsync(response);

            // Undoes the in-place change on the caller's object, so the 10:00 start reappears.
            // This runs only if the PUT and the success check both complete without throwing; an
            // exception from either leaves the schedule holding UTC values.
            if (schedule != null)
            {
                schedule.StartDate = schedule.StartDate.ToLocalTime();
                schedule.EndDate = schedule.EndDate?.ToLocalTime();
            }         

            // The result is read from the body only after the caller's schedule has been restored.
            return await response.Content.ReadAsAsync<AssetExerciseScheduleResult>();
        }

        public virtual async Task<List<CommandModel>> GetAvailableCommandsAsync(Guid id)
        {
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Assets/Commands?id={EncodeParam(id)}");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<CommandModel>>();
        }

        /// <summary>
        /// A request or status failure reaches the caller, so the body is read only from the
        /// server's successful response.
        /// </summary>
        public virtual async Task<Guid> SendCommandAsync(Guid id, CommandModel command)
        {
            // Posts the command object as JSON and parses the reply body as a single Guid.
            var response = await HttpClient.PostAsJsonAsync($"api/dashboard/v1/mobile/Assets/SendCommand?id={EncodeParam(id)}", command);
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<Guid>();
        }

        public virtual async Task<List<EventDetailModel>> GetEventsAsync(Guid id, DateTime from)
        {
            // Unlike the schedule calls, from is sent without any time-zone conversion, so its
            // form in the query depends only on EncodeParam.
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Assets/Events?id={EncodeParam(id)}&from={EncodeParam(from)}");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<EventDetailModel>>();
        }
    }
}
