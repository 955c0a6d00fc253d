using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using ValteMex.PelvaRen.Data;
using ValteMex.PelvaRen.WebAccess.Shared;
using Xunit;

namespace ValteMexPelvaRen.Tests
{
    // One class: EventManager holds one database manager for the whole process.
    public class EventManagerTests
    {
        static readonly IEventManager Manager = Start();

        static IEventManager Start()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "events");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            IEventManager manager = EventManager.Instance;
            manager.Init(new Dictionary<string, object> { { InitKey.DbFolder, folder } });
            string[][] events =
            {
                new[] { "2024-05-01", "10:00:00", "kern", "err", "host1", "disk failure" },
                new[] { "2024-05-01", "10:00:01", "user", "info", "host2", "login ok" },
                new[] { "2024-05-01", "10:00:02", "kern", "err", "host3", "fan stopped" },
            };
            foreach (var e in events)
                manager.WriteEvent(new Dictionary<string, object>
                {
                    { EventKey.EventType, "PelvaRenEvent" }, { EventKey.Parameter1, e[0] }, { EventKey.Parameter2, e[1] },
                    { EventKey.Parameter3, e[2] }, { EventKey.Parameter4, e[3] }, { EventKey.Parameter5, e[4] }, { EventKey.Parameter6, e[5] },
                });
            // The write cache is flushed to the database every 500 ms.
            for (int i = 0; i < 50 && ((DataTable)manager.Query(new Dictionary<string, object>
                 {
                     { QueryKey.Sql, "SELECT * FROM PelvaRenEvent" }, { QueryKey.QueryType, EventDbQueryType.EventCount },
                 })[QueryKey.ResultTable]).Rows[0][0] is long n && n < 3; i++)
                Thread.Sleep(100);
            return manager;
        }

        static IDictionary<string, object> GetEvents(string sql) =>
            Manager.Query(new Dictionary<string, object>
            {
                { QueryKey.Sql, sql }, { QueryKey.QueryType, EventDbQueryType.GetEvents },
                { QueryKey.RecordOffset, 0 }, { QueryKey.RecordsToReturn, 10 },
            });

        [Fact]
        public void WrittenEventsAreQueriedBack()
        {
            var result = GetEvents("SELECT * FROM PelvaRenEvent WHERE MsgLevel='err'");
            Assert.Equal(Definitions.StatusSuccess, result[QueryKey.Status]);
            var rows = ((DataTable)result[QueryKey.ResultTable]).Rows;
            Assert.Equal(2, rows.Count);
            Assert.Equal("fan stopped", rows[0]["MsgText"]);   // newest first
            Assert.Equal("host1", rows[1]["MsgHostname"]);
        }

        [Fact]
        public void QueryMatchingNothingReturnsNoRows()
        {
            var result = GetEvents("SELECT * FROM PelvaRenEvent WHERE MsgHostname='nowhere'");
            Assert.Equal(Definitions.StatusSuccess, result[QueryKey.Status]);
            Assert.Empty(((DataTable)result[QueryKey.ResultTable]).Rows);
        }

        [Fact]
        public void EventCountQueryCountsMatches()
        {
            var result = Manager.Query(new Dictionary<string, object>
            {
                { QueryKey.Sql, "SELECT * FROM PelvaRenEvent WHERE MsgFacility='kern'" }, { QueryKey.QueryType, EventDbQueryType.EventCount },
            });
            Assert.Equal(Definitions.StatusSuccess, result[QueryKey.Status]);
            Assert.Equal(2L, ((DataTable)result[QueryKey.ResultTable]).Rows[0][0]);
        }

        [Fact]
        public void PageBeyondMatchesCountsOnlyMatches()
        {
            var result = Manager.Query(new Dictionary<string, object>
            {
                { QueryKey.Sql, "SELECT * FROM PelvaRenEvent WHERE MsgHostname='host2'" }, { QueryKey.QueryType, EventDbQueryType.GetEvents },
                { QueryKey.RecordOffset, 5 }, { QueryKey.RecordsToReturn, 10 },
            });
            Assert.Equal(Definitions.StatusSuccess, result[QueryKey.Status]);
            Assert.Equal(1L, result[QueryKey.RecordsFound]);
        }

        [Fact]
        public void NonSelectQueryFailsAndKeepsProcessorsFree()
        {
            for (int i = 0; i < 6; i++)   // more than the five query processors
            {
                var bad = GetEvents("PRAGMA user_version");
                Assert.Equal(Definitions.StatusFailed, bad[QueryKey.Status]);
                Assert.IsType<ArgumentException>(Assert.Single((List<Exception>)bad[QueryKey.Errors]));
            }
            Assert.Equal(Definitions.StatusSuccess, GetEvents("SELECT * FROM PelvaRenEvent")[QueryKey.Status]);
        }

        [Fact]
        public void QueryOnMissingTableFailsWithSqliteError()
        {
            var result = GetEvents("SELECT * FROM NoSuchTable");
            Assert.Equal(Definitions.StatusFailed, result[QueryKey.Status]);
            Assert.IsType<SQLiteException>(Assert.Single((List<Exception>)result[QueryKey.Errors]));
        }

        [Fact]
        public void SearchFindsPositionOfTerm()
        {
            var result = Manager.Query(new Dictionary<string, object>
            {
                { QueryKey.Sql, "SELECT * FROM PelvaRenEvent" }, { QueryKey.QueryType, EventDbQueryType.Search },
                { QueryKey.RecordOffset, 0 }, { QueryKey.SearchTerm, "LOGIN" }, { QueryKey.ColumnList, new[] { "MsgText" } },
                { QueryKey.SearchDirection, "Forward" },
            });
            Assert.Equal(Definitions.StatusSuccess, result[QueryKey.Status]);
            Assert.Equal(2L, result[QueryKey.RecordsFound]);   // second newest
        }

        [Fact]
        public void LoggerReportsNotRunningBeforeStart()
        {
            Assert.Equal("EventManager is not running", new ValteMex.PelvaRen.WebAccess.Data.Logger().GetDiagnosticReport());
        }

        [Fact]
        public void DiagnosticReportShowsInsertedEvents()
        {
            string report = Manager.GetDiagnosticReport();
            Assert.StartsWith("EventDbManager STATUS REPORT", report);
            Assert.Contains("Db Insert Success Count:          3", report);
            Assert.Contains("EventDb File:                   Event1.sqlite", report);
        }
    }
}
