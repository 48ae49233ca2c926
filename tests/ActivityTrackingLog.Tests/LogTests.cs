/*
 * Checks Log.LogActivity against the in-memory repository chosen by the test configuration. It
 * covers stored fields, the configured application key "tests", enum names and codes, distinct
 * sequences under parallel calls, and one stored agent record shared by two requests with the same
 * user-agent header.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web;
using ActivityTrackingLog.Data.DTOs;
using ActivityTrackingLog.Storage.Implementations;
using ActivityTrackingLog.Utils;
using Xunit;

namespace ActivityTrackingLog.Tests
{
    public class LogTests
    {
        enum Shop { Basket }

        enum ShopActivity { Browse = 1, Pay = 3 }

        [Fact]
        public void LogActivity_SavesServerSideEntryInConfiguredStorage()
        {
            // Clears any request an earlier test left current, so this entry is logged outside a
            // request.
            HttpContext.Current = null;

            var dto = Log.LogActivity("Orders", "Checkout");

            var stored = InMemoryRepository.ActivityListStorage.Single(a => a.ActivityLogId == dto.ActivityLogId);
            Assert.Equal("tests", dto.ApplicationKey);
            Assert.Equal("Orders", stored.Category);
            Assert.Equal("Checkout", stored.Activity);
            Assert.Equal("UserServerSide", stored.ActivityType);

            var serializer = new DataContractSerializer(typeof(ActivityItemDTO));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, dto);
            stream.Position = 0;
            // The DTO's time string must come back unchanged after a DataContract serialize and
            // deserialize round trip.
            Assert.Equal(dto.TimeUtcStr, ((ActivityItemDTO)serializer.ReadObject(stream)).TimeUtcStr);
        }

        [Fact]
        public void LogActivity_FromConcurrentRequests_StoresEveryEntryWithItsOwnSequence()
        {
            string category = "Parallel " + Guid.NewGuid();

            // 2000 parallel calls; each stored entry must carry a distinct Sequence, so no two
            // concurrent saves may share a number.
            Parallel.For(0, 2000, i => Log.LogActivity(category, "Step"));

            var stored = InMemoryRepository.ActivityListStorage.Where(a => a.Category == category).ToList();
            Assert.Equal(2000, stored.Count);
            Assert.Equal(2000, stored.Select(a => a.Sequence).Distinct().Count());
        }

        [Fact]
        public void LogActivity_WithEnums_StoresTheirNamesAndTheActivityNumber()
        {
            HttpContext.Current = null;

            var dto = Log.LogActivity(Shop.Basket, ShopActivity.Pay);

            Assert.Contains(InMemoryRepository.ActivityListStorage, a => a.ActivityLogId == dto.ActivityLogId);
            Assert.Equal("tests", dto.ApplicationKey);
            Assert.Equal("Basket", dto.Category);
            Assert.Equal("Pay", dto.Activity);
            // ActivityCode is the enum member's numeric value as text: Pay = 3 gives "3", while
            // Activity keeps the name.
            Assert.Equal("3", dto.ActivityCode);
        }

        [Fact]
        public void SecondSaveOfSameUserAgent_ReusesFirstAgentIdAndStoresAgentOnce()
        {
            string agent = "TestAgent/" + Guid.NewGuid();

            // Each TestRequest becomes HttpContext.Current, so the LogActivity call after it reads
            // that request's path, query and agent header.
            new TestRequest("GET", "/first.aspx", "step=1", agent);
            var first = Log.LogActivity("Pages", "Open");
            new TestRequest("GET", "/second.aspx", "", agent);
            var second = Log.LogActivity("Pages", "Open");

            Assert.NotNull(first.UserAgentId);
            Assert.Equal(first.UserAgentId, second.UserAgentId);
            // The agent string is unique to this run, so a single stored record proves the second
            // save reused the first agent.
            Assert.Single(InMemoryRepository.UserAgentListStorage, u => u.AgentString == agent);
            Assert.Equal("/first.aspx", first.PageUrl);
            Assert.Equal("step=1", first.QueryString);
        }
    }
}
