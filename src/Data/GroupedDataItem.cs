/*
 * Flattens a tree of group results into rows of key values with an optional count cell, and orders
 * those rows. GroupToFlatList recurses through GroupResult subgroups: each leaf becomes one item
 * holding its own key, and each level on the way back prepends its key, so a row reads outermost
 * key first. GetFlatDataArray inserts GroupCount at CountColumnIdx when that index is in range.
 * The comparison methods work on that flattened list, so the count cell can be sorted like any key
 * cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;

namespace ActivityTrackingLog.Data
{
    public class GroupedDataItem: IComparable
    {
        private List<object> _dataContainer;

        public int CountColumnIdx { get; set; }
        public int GroupCount { get; set; }

        public List<object> GetFlatDataArray()
        {
            if (_dataContainer == null)
                return null;

            List<object> list = new List<object>(_dataContainer);

            // The index may equal Count, which appends the count at the end; -1 or anything past
            // Count leaves it out. Example: keys [A, B] with CountColumnIdx 1 and GroupCount 5
            // give [A, 5, B].
            if (CountColumnIdx >= 0 && CountColumnIdx <= list.Count)
                list.Insert(CountColumnIdx, GroupCount);

            return list;
        }

        public GroupedDataItem(List<object> data)
        {
            // -1 means no count cell until a caller sets an index.
            CountColumnIdx = -1;
            _dataContainer = data;

            if (_dataContainer == null)
                _dataContainer = new List<object>();
        }

        internal static Comparison<GroupedDataItem> GetComparison(Dictionary<int, SortDirectionEnum> attributesSorting)
        {
            return delegate(GroupedDataItem item1, GroupedDataItem item2) 
                        { return item1.CompareTo(item2, attributesSorting); };
        }

        internal static IEnumerable<GroupedDataItem> GroupToFlatList(GroupResult groupData, int countColumnIdx)
        {
            // A group without subgroups is a leaf and yields exactly one item whose data holds
            // only its key and which carries the group's count.
            if (groupData.Subgroups == null)
            {
                GroupedDataItem[] result = new GroupedDataItem[] { new GroupedDataItem(new List<object>(){groupData.Key}) 
                                                                        { 
                                                                            GroupCount = groupData.Count,
                                                                            CountColumnIdx = countColumnIdx
                                                                        }};

                return new List<GroupedDataItem>(result);
            }

            List<GroupedDataItem> listData = new List<GroupedDataItem>();

            foreach (GroupResult gr in groupData.Subgroups)
            {
                IEnumerable<GroupedDataItem> subGroups = GroupToFlatList(gr, countColumnIdx);

                listData.AddRange(
                    from gItem in subGroups
                    select AppendCurrGroup(gItem));
            }

            return listData;

            // The local function captures groupData of the current call, so each recursion level
            // prepends its own key. Example: group X with leaf subgroups Y (count 3) and Z (count
            // 2) yields [X, Y] with count 3 and [X, Z] with count 2.
            GroupedDataItem AppendCurrGroup(GroupedDataItem groupedItem)
            {
                // Builds a new list with the key in front instead of inserting into the existing
                // one.
                groupedItem._dataContainer = new List<object>() { groupData.Key }.Concat<object>(groupedItem._dataContainer).ToList();
                return groupedItem;
            }
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj, null);
        }

        /// <summary>
        /// Without a sorting map, cells are compared ascending from left to right until one
        /// differs. With a map, only the listed indexes are compared, in the order the dictionary
        /// enumerates them, and an index past either row's end is skipped. An object that is not a
        /// GroupedDataItem compares as equal.
        /// </summary>
        private int CompareTo(object obj, Dictionary<int, SortDirectionEnum> attributesSorting)
        {
            int result = 0;
            if (obj is GroupedDataItem)
            {
                GroupedDataItem other = obj as GroupedDataItem;

                List<object> thisData = this.GetFlatDataArray();
                List<object> otherData = other.GetFlatDataArray();

                if (attributesSorting == null)
                {
                    for (int i = 0; i < thisData.Count(); ++i)
                    {
                        int val = CompareDataFields(thisData[i], otherData[i], SortDirectionEnum.Ascending);
                        if (val != 0)
                            return val;
                    }
                }
                else
                {
                    foreach (int index in attributesSorting.Keys)
                    {
                        if (thisData.Count > index && otherData.Count > index)
                        {
                            int val = CompareDataFields(thisData[index], otherData[index], attributesSorting[index]);
                            if (val != 0)
                                return val;
                        }
                    }
                }
            }
            return result;
        }

        private static int CompareDataFields(object val1, object val2, SortDirectionEnum dir)
        {
            int result = 0;
            // Example: values 3 and 5 with Descending give a negative CompareTo, and multiplying
            // by -1 makes it positive, so 5 sorts first.
            int sortDir = (dir == SortDirectionEnum.Ascending ? 1 : -1);

            // A null sorts after a non-null before the direction is applied.
            if (val1 == null || val2 == null)
            {
                result = (val1 == val2 ? 0 : (val1 == null ? 1 : -1));
            }
            else if (val1 is System.IComparable)
            {
                result = (val1 as System.IComparable).CompareTo(val2);
            }
            else
            {
                // Values that do not implement IComparable are compared by their string forms.
                result = val1.ToString().CompareTo(val2.ToString());
            }

            return result * sortDir;
        }
    }
}
