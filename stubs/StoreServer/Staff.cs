// Stand-in for the store's REST server: device users (sign-in with pass codes and roles) and providers (technicians /
// servers): who is signed in with their jobs of the day, clock-in/out writing work records (pass code checked),
// sign-all-out, record edits, and a provider's report.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        internal static void MapStaff(WebApplication app, Store s)
        {
            app.MapGet("/api/DeviceUsers", () => { lock (s.Gate) return Reply.Json(s.Seed.DeviceUsers); });

            // ?signedin=true|false[&date=], ?StartDate=&EndDate= (report of every provider), or all active providers.
            app.MapGet("/api/providers", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    if (r.Query.ContainsKey("StartDate"))
                        return Reply.Json(s.ProviderReports(Period(r.Query["StartDate"], r.Query["EndDate"])));
                    var day = (Reply.Date(r.Query["date"]) ?? DateTime.Today).Date;
                    string signedIn = r.Query["signedin"];
                    return Reply.Json(s.Providers.Where(p => p.Active).Select(p => s.ProviderOfDay(p, day))
                                       .Where(p => signedIn == null || p.SignedIn == Reply.Is(signedIn, "true")).ToList());
                }
            });

            app.MapGet("/api/providers/{id:long}", (long id, HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    var p = s.Providers.FirstOrDefault(x => x.Id == id);
                    return p == null ? Reply.Text($"Provider {id} not found", 404)
                                     : Reply.Json(s.ProviderReport(p, Period(r.Query["Start"], r.Query["End"])));
                }
            });

            app.MapGet("/api/ProviderWorkRecords", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    long.TryParse(r.Query["providerId"], out var id);
                    return Reply.Json(s.WorkRecordsOf(id, Period(r.Query["fromDate"], r.Query["toDate"])));
                }
            });

            // Clock-in: 201 + "... logged in" when the pass code is the provider's.
            app.MapPost("/api/ProviderWorkRecords", async (HttpRequest r) =>
            {
                var w = await Reply.Body<WorkRecord>(r);
                lock (s.Gate)
                {
                    var p = s.Providers.FirstOrDefault(x => x.Id == w.ProviderId);
                    if (p == null || p.PassCode != w.PassCode)
                        return Reply.Text("Wrong pass code", 401);
                    if (s.OpenRecord(p.Id) != null)
                        return Reply.Text($"{p.Name} is already signed in", 409);
                    w.Id = s.NextId("work");
                    w.PassCode = null;
                    w.StartTime = w.StartTime == default ? DateTime.Now : w.StartTime;
                    w.EndTime = default;
                    w.Active = true;
                    s.WorkRecords.Add(w);
                    return Reply.Text($"{p.Name} logged in at {w.StartTime:HH:mm}", 201);
                }
            });

            // Clock-out (pass code checked), "?logoutTime=" (everyone, no body) or "?adjust=true" (edit a record).
            app.MapPut("/api/ProviderWorkRecords", async (HttpRequest r) =>
            {
                if (r.Query.ContainsKey("logoutTime"))
                    lock (s.Gate)
                    {
                        var time = Reply.Date(r.Query["logoutTime"]) ?? DateTime.Now;
                        var open = s.WorkRecords.Where(x => x.Active).ToList();
                        open.ForEach(x => Close(x, time));
                        return Reply.Text($"{open.Count} provider(s) signed out");
                    }

                var w = await Reply.Body<WorkRecord>(r);
                lock (s.Gate)
                {
                    if (Reply.Is(r.Query["adjust"], "true"))
                    {
                        var record = s.WorkRecords.FirstOrDefault(x => x.Id == w.Id);
                        if (record == null)
                            return Reply.Text($"Work record {w.Id} not found", 404);
                        record.StartTime = w.StartTime;
                        Close(record, w.EndTime);
                        return Reply.Text($"Work record {w.Id} updated: {record.WorkingTime.TotalHours:0.00} h");
                    }
                    var p = s.Providers.FirstOrDefault(x => x.Id == w.ProviderId);
                    if (p == null || p.PassCode != w.PassCode)
                        return Reply.Text("Wrong pass code", 401);
                    var current = s.OpenRecord(p.Id);
                    if (current == null)
                        return Reply.Text($"{p.Name} is not signed in", 409);
                    Close(current, w.EndTime == default ? DateTime.Now : w.EndTime);
                    return Reply.Text($"{p.Name} logged out, {current.WorkingTime.TotalHours:0.00} h worked");
                }
            });
        }

        static void Close(WorkRecord w, DateTime end)
        {
            w.EndTime = end;
            w.WorkingTime = end - w.StartTime;
            w.Active = false;
        }

        WorkRecord OpenRecord(long providerId) => WorkRecords.LastOrDefault(x => x.ProviderId == providerId && x.Active);

        /// <summary>Records begun in the period; an open one shows the time worked so far.</summary>
        public List<WorkRecord> WorkRecordsOf(long providerId, (DateTime From, DateTime To) period)
        {
            var list = WorkRecords.Where(x => x.ProviderId == providerId && x.StartTime >= period.From && x.StartTime < period.To).ToList();
            list.Where(x => x.Active).ToList().ForEach(x => x.WorkingTime = DateTime.Now - x.StartTime);
            return list;
        }

        /// <summary>The provider with its sign-in state and that day's jobs (orders) and sales.</summary>
        Provider ProviderOfDay(Provider p, DateTime day)
        {
            var lines = Live((day, day.AddDays(1))).Select(o => o.SaleOrderItems.Where(i => i.ProviderId == p.Id).ToList()).Where(x => x.Any()).ToList();
            p.SignedIn = OpenRecord(p.Id) != null;
            p.LastSignedInTime = WorkRecords.Where(x => x.ProviderId == p.Id).Select(x => x.StartTime).DefaultIfEmpty().Max();
            p.JobCount = lines.Count;
            p.SaleAmount = lines.Sum(x => x.Sum(i => i.SubtotalBeforeTax));
            p.WorkHours = WorkRecordsOf(p.Id, (day, day.AddDays(1))).Sum(x => x.WorkingTime.TotalHours);
            return p;
        }
    }
}
