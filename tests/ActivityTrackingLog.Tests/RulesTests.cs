/*
 * Unit checks on helpers the reports and configuration rely on: grouped rows and where their count
 * goes, comparisons between grouped rows, string conversion with fallbacks, configuration section
 * defaults, and resolving the SQL repository type by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using ActivityTrackingLog.Configuration.ConfigSections;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Storage;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using Xunit;

namespace ActivityTrackingLog.Tests
{
    public class RulesTests
    {
        [Fact]
        public void GroupedRows_CarryTheCountAtItsColumnOnlyWhenTheIndexFits()
        {
            var items = new[] { new { Page = "a", Kind = "x" }, new { Page = "a", Kind = "x" }, new { Page = "a", Kind = "y" } };

            // Groups by Page then Kind and flattens each group with its count placed at column
            // index 1.
            var rows = items.GroupByMany("Page", "Kind")
                .SelectMany(g => GroupedDataItem.GroupToFlatList(g, 1)).ToList();

            // The group a/x has two members, so its count of 2 sits between the two keys.
            Assert.Equal(new object[] { "a", 2, "x" }, rows[0].GetFlatDataArray());
            Assert.Equal(new object[] { "a", 1, "y" }, rows[1].GetFlatDataArray());
            // Index 3 lies past the end of a two-key row, so no count is inserted.
            Assert.Equal(new object[] { "a", "x" }, new GroupedDataItem(new List<object> { "a", "x" }) { GroupCount = 2, CountColumnIdx = 3 }.GetFlatDataArray());
            // Without CountColumnIdx set, the count is left out as well.
            Assert.Equal(new object[] { "a", "x" }, new GroupedDataItem(new List<object> { "a", "x" }) { GroupCount = 2 }.GetFlatDataArray());
        }

        [Fact]
        public void GroupedRows_SortByTheMappedColumnsInOrder()
        {
            Func<string, int, GroupedDataItem> row = (key, count) => new GroupedDataItem(new List<object> { key }) { GroupCount = count, CountColumnIdx = 1 };
            var rows = new List<GroupedDataItem> { row("b", 1), row("a", 1), row("c", 5), row(null, 1) };

            // Sorts by the count column, index 1, descending, then by the key, index 0, ascending.
            rows.Sort(GroupedDataItem.GetComparison(new Dictionary<int, SortDirectionEnum> { { 1, SortDirectionEnum.Descending }, { 0, SortDirectionEnum.Ascending } }));

            // c has the largest count, so it comes first; a and b tie on count and go ascending;
            // the null key comes last.
            Assert.Equal(new object[] { "c", "a", "b", null }, rows.Select(r => r.GetFlatDataArray()[0]));
            var keys = new List<GroupedDataItem> { row("a", 1), row(null, 1) };
            keys.Sort(GroupedDataItem.GetComparison(new Dictionary<int, SortDirectionEnum> { { 0, SortDirectionEnum.Ascending } }));
            // A null key still sorts after "a" in an ascending sort.
            Assert.Equal(new object[] { "a", null }, keys.Select(r => r.GetFlatDataArray()[0]));
            Assert.True(row("a", 1).CompareTo(row("b", 1)) < 0);
            // Comparing a row with something that is not a row gives 0.
            Assert.Equal(0, row("a", 1).CompareTo("a"));
        }

        [Fact]
        public void Convert_FallsBackOnFormatErrorsOnly()
        {
            // Parsable text converts, and text that fails to parse returns the fallback given.
            Assert.Equal(12, "12".Convert(0));
            Assert.Equal(5, "many".Convert(5));
            Assert.True("maybe".Convert(true));
            Assert.Null("yesterday".Convert<DateTime?>(null));
            // A target type with no supported conversion throws NotSupportedException instead of
            // returning the fallback.
            Assert.Throws<NotSupportedException>(() => "list".Convert<ArrayList>(null));
        }

        [Fact]
        public void ConfigSections_GiveTheirDefaultsForAbsentSettings()
        {
            var api = (ApiConfigSection)ConfigSectionSwap.Read(typeof(ApiConfigSection), "<api enabled=\"true\" />");
            var log = (LogConfigSection)ConfigSectionSwap.Read(typeof(LogConfigSection), "<log enabled=\"false\" />");
            var storage = (StorageConfigSection)ConfigSectionSwap.Read(typeof(StorageConfigSection), "<storage enabled=\"true\" recordsLimit=\"5\" />");

            // Each attribute left out of the XML takes the section's default: LocalOnly is true,
            // flags are false, strings are empty and OldestDate is null.
            Assert.True(api.LocalOnly);
            Assert.False(log.Enabled);
            Assert.Equal(string.Empty, log.ApplicationKey);
            Assert.False(log.LogSystemEvents || log.LogSessionEvents || log.LogRequestEvents || log.LogAuthEvents || log.LogUserAgent);
            Assert.Equal(string.Empty, storage.Type);
            Assert.Null(storage.OldestDate);
            Assert.Equal(5, storage.RecordsLimit);
            Assert.False(((ApiConfigSection)ConfigSectionSwap.Read(typeof(ApiConfigSection), "<api enabled=\"true\" localOnly=\"false\" />")).LocalOnly);
        }

        [Fact]
        public void SqlServerStorageType_ResolvesToARepositoryThatFactoryCanCreate()
        {
            // The storage type resolves by its assembly-qualified name, implements ILogRepository
            // and has a parameterless constructor, so it can be created by reflection.
            Type type = Type.GetType("ActivityTrackingLog.Storage.Implementations.L2SqlRepository, ActivityTrackingLog");

            Assert.True(typeof(ILogRepository).IsAssignableFrom(type));
            Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
        }
    }
}
