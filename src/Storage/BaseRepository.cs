/*
 * Reads and writes the activity log through a context from GetContext, which subclasses may
 * override. Save prunes records older than the configured oldest date, then adds the new activity
 * while under the records limit, resolving its user agent against a hash-to-id map shared by the
 * whole process. GetFlatList filters by application and optional user key, then sorts and pages
 * inside the query and projects each row to strings by column property. GetGroupedFlatList groups
 * the rows, flattens the groups, then sorts and pages them in memory. Both report totalRecords
 * from the counts taken before paging.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq.Dynamic.Core;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Web.Handlers;
using ActivityTrackingLog.Web.Utils;
using ActivityTrackingLog.Storage.Implementations;

namespace ActivityTrackingLog.Storage
{
    internal abstract class BaseRepository : ILogRepository
    {
        /// <summary>
        /// Static map from user agent FullHash to UserAgentId, shared by all instances. The first
        /// constructor fills it, Save adds to it, and both do so under _syncObj.
        /// </summary>
        private static SortedDictionary<string, Guid> _userAgentMapping = null;
        private static object _syncObj = new Object();

        public BaseRepository()
        {
            // Every construction calls this, but only the first loads from storage because the map
            // is null only then.
            InitializeUserAgentMapping();
        }

        protected virtual BaseContext GetContext()
        {
            return new BaseContext();
        }

        /// <summary>
        /// Save user-action in the log, if the log was configured to do so
        /// </summary>
        public void Save(ActivityItem userActivity)
        {
            using (var context = this.GetContext())
            {
                //delete all the records beyond the history period
                if (Config.Storage.OldestDate.HasValue)
                {
                    // Pruning runs on every save, before the limit check.
                    context.RemoveAll(item => item.TimeUtc < Config.Storage.OldestDate.Value);
                }
                
                //add new record unless the records limit has been reached
                if (!Config.Storage.RecordsLimit.HasValue || context.Count() < Config.Storage.RecordsLimit.Value)
                {
                    if (userActivity.UserAgentItem != null)
                    {
                        lock (_syncObj)
                        {
                            // A known hash reuses the stored id and marks the agent as not new. An
                            // unknown hash is marked new and its id is recorded so later saves
                            // reuse it.
                            if (_userAgentMapping.ContainsKey(userActivity.UserAgentItem.FullHash))
                            {
                                Guid id = _userAgentMapping[userActivity.UserAgentItem.FullHash];
                                userActivity.UserAgentItem.UserAgentId = id;
                                userActivity.UserAgentItem.IsNew = false;
                            }
                            else
                            {
                                userActivity.UserAgentItem.IsNew = true;
                                _userAgentMapping.Add(userActivity.UserAgentItem.FullHash, userActivity.UserAgentItem.UserAgentId);
                            }
                        }
                    }

                    context.Add(userActivity);
                }
                // Commits the queued deletions and the insert together.
                context.SubmitChanges();
            }
        }

        /// <summary>
        /// Return analytics records. Extract all the records from the storage and produce
        /// the grid data filling all the column headers.
        /// </summary>
        public string[][] GetFlatList<T>(string userKey, int pageIndex,
            int pageSize, ColumnData[] cols, out int totalRecords) where T : class
        {
            using (var context = this.GetContext())
            {
                // Negative paging values are clamped to zero; a page size of zero returns all rows.
                if (pageIndex < 0)
                    pageIndex = 0;
                if (pageSize < 0)
                    pageSize = 0;

                //calculate total number of records
                var workingList = context.GetQuery<T>();
                workingList = GetFilteredQuery<T>(workingList, userKey);
                // Counted after filtering but before paging, so the total covers every matching
                // row.
                totalRecords = workingList.Count();

                var data = GetPageQuery<T>(workingList, cols, pageIndex, pageSize).ToList();
                
                // Each row becomes one string per column, in cols order. A column without a
                // PropertyInfo, or with a null value, gives an empty string.
                string[][] resultData = data.Select(item => cols.Select(colData =>
                {
                    PropertyInfo p = colData.PropertyInfo;
                    if (null != p)
                    {
                        object pValue = p.GetValue(item, null);
                        if (pValue != null)
                            return pValue.ToString();
                    }
                    return string.Empty; }).ToArray()).ToArray();

                return resultData;
            }
        }

        /// <summary>
        /// Group results data 
        /// </summary>
        public string[][] GetGroupedFlatList<T>(string userKey, int pageIndex,
            int pageSize, ColumnData[] cols, out int totalRecords) where T : class
        {
            using (var context = this.GetContext())
            {
                if (pageIndex < 0)
                    pageIndex = 0;
                if (pageSize < 0)
                    pageSize = 0;

                // The first column whose name matches "Count" through CompareIgnoreCase sets where
                // the group count goes in each row; with no such column the index stays -1.
                int countColumnIdx = -1;
                for (int colIdx = 0; colIdx < cols.Length; ++colIdx)
                {
                    if (cols[colIdx].Name.CompareIgnoreCase("Count"))
                    {
                        countColumnIdx = colIdx;
                        break;
                    }
                }

                var workingList = context.GetQuery<T>();
                workingList = GetFilteredQuery<T>(workingList, userKey);

                List<GroupedDataItem> groupedData = new List<GroupedDataItem>();
                // Only columns backed by a property become grouping fields. If none are, nothing
                // is grouped, the result is empty and totalRecords is 0.
                string[] fields = cols.Where(c => (null != c.PropertyInfo)).Select(c => c.Name).ToArray();

                if (fields.Length > 0)
                {
                    IEnumerable<GroupResult> groupResult = workingList.GroupByMany(fields);

                    foreach (GroupResult gr in groupResult)
                    {
                        groupedData.AddRange(GroupedDataItem.GroupToFlatList(gr, countColumnIdx));
                    }
                }

                // The total is the number of flattened leaf rows, counted before paging.
                totalRecords = groupedData.Count();

                //now let's sort the results
                Dictionary<int, SortDirectionEnum> attributesSorting = new Dictionary<int, SortDirectionEnum>();
                // Keys are indexes into cols and are used as indexes into each flattened row. That
                // row holds the group keys in field order, with the count inserted at
                // countColumnIdx.
                if (cols != null && cols.Length > 0)
                {
                    for (int i = 0; i < cols.Length; ++i)
                    {
                        if (cols[i].SortDirection != SortDirectionEnum.None)
                            attributesSorting.Add(i, cols[i].SortDirection);
                    }
                }
                // With no sorted columns the map is empty, every pair compares equal and the order
                // is whatever List.Sort leaves.
                groupedData.Sort(GroupedDataItem.GetComparison(attributesSorting));

                //get only needed page

                var pageQuery = pageSize > 0 ? groupedData.Skip(pageIndex * pageSize).Take(pageSize) : groupedData;

                // Null cells become empty strings.
                string[][] resultData = pageQuery.Select((item) => { return item.GetFlatDataArray().Select(d => (d == null) ? string.Empty : d.ToString()).ToArray(); }).ToArray();
                return resultData;

                
            }
        }

        /// <summary>
        /// Loads every stored user agent once. When hashes are duplicated, the first id seen is
        /// kept.
        /// </summary>
        private void InitializeUserAgentMapping()
        {
            lock (_syncObj)
            {
                if (_userAgentMapping == null)
                {
                    _userAgentMapping = new SortedDictionary<string, Guid>();

                    using (var context = this.GetContext())
                    {
                        var userAgents = context.GetQuery<UserAgentItem>().ToList();
                        userAgents.ForEach(item =>
                        {
                            if (!_userAgentMapping.ContainsKey(item.FullHash))
                                _userAgentMapping.Add(item.FullHash, item.UserAgentId);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Adds additional filtering to the working collection.
        /// </summary>
        /// <param name="workingList">IQueryable collection</param>
        /// <param name="userKey">User Key to filter by</param>
        private static IQueryable<T> GetFilteredQuery<T>(IQueryable<T> workingList, string userKey)
        {
            //filter by ApplicationKey
            IQueryable<T> query = workingList.Where("ApplicationKey = @0", Config.Log.ApplicationKey);

            //filter by UserKey
            if (!String.IsNullOrEmpty(userKey))
                query = query.Where("UserKey = @0", userKey);

            return query;
        }
        
        private static IQueryable<T> GetPageQuery<T>(IQueryable<T> workingList, ColumnData[] cols, 
            int pageIndex, int pageSize)
        {
            string sortExpression = GetSortExpression(cols);

            if (!string.IsNullOrWhiteSpace(sortExpression))
            {
                workingList = workingList.OrderBy(sortExpression);
            }

            // Sorting is applied before Skip and Take, so each page follows the sort order.
            // Example: pageIndex 2 with pageSize 10 skips 20 rows and takes 10.
            return pageSize > 0 ? workingList.Skip(pageIndex * pageSize).Take(pageSize) : workingList;
        }

        /// <summary>
        /// Builds a Dynamic LINQ order clause that lists all ascending columns first and then all
        /// descending ones, each in cols order. Example: A asc, B desc and C asc give "A ASC,C ASC,
        /// B DESC". The clause is empty when no column is sorted.
        /// </summary>
        private static string GetSortExpression(ColumnData[] cols)
        {
            string result = "";
            if (cols != null)
            {
                var cAsc = from c in cols
                                where (c.SortDirection == SortDirectionEnum.Ascending)
                                select (c.Name + " ASC");

                if (cAsc.Count() > 0)
                {
                    result += cAsc.Aggregate((c, n) => (c + "," + n));
                }

                var cDesc = from c in cols
                            where (c.SortDirection == SortDirectionEnum.Descending)
                            select (c.Name + " DESC");

                if (cDesc.Count() > 0)
                {
                    if (result.Length > 0)
                        result += ", ";
                    result += cDesc.Aggregate((c, n) => (c + "," + n));
                }
            }
            return result;
        }
    }
}
