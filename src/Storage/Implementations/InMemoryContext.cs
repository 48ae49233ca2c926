using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using ActivityTrackingLog.Data;

namespace ActivityTrackingLog.Storage.Implementations
{
	class InMemoryContext : BaseContext
	{
		List<ActivityItem> ActivityItemsList { get { return InMemoryRepository.ActivityListStorage; } }

		List<UserAgentItem> UserAgentItemsList { get { return InMemoryRepository.UserAgentListStorage; } }

		/// <summary>
		/// Guards both shared lists, since contexts of concurrent requests write them at once.
		/// </summary>
		static readonly object _syncObj = new object();

		public InMemoryContext()
		{
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		public override IQueryable<T> GetQuery<T>()
		{
			// Queries read a copy, so saves of other requests can't change a list while it is read.
			if (typeof(T) == typeof(ActivityItem))
			{
				// Cast is needed because the compiler can't prove T is ActivityItem inside the
				// generic method; any other entity type returns null.
				lock (_syncObj) return ActivityItemsList.ToList().Cast<T>().AsQueryable();
			}
			else if (typeof(T) == typeof(UserAgentItem))
			{
				lock (_syncObj) return UserAgentItemsList.ToList().Cast<T>().AsQueryable();
			}
			return null;
		}

		public override void Add(ActivityItem item)
		{
			lock (_syncObj)
			{
				SaveUserAgentItem(item);
				// Sequence is the index before insertion, so it starts at 0 and stays unique only
				// while nothing is removed; after RemoveAll it can repeat.
				item.Sequence = ActivityItemsList.Count;
				ActivityItemsList.Add(item);
			}
		}

		public override void RemoveAll(Expression<Func<ActivityItem, bool>> predicate)
		{
			var func = predicate.Compile();
			// The expression is compiled because List.RemoveAll takes a delegate, not an
			// expression tree.
			lock (_syncObj)
				ActivityItemsList.RemoveAll(item => func.Invoke(item));
		}

		public override int Count() { lock (_syncObj) return ActivityItemsList.Count; }

		private void SaveUserAgentItem(ActivityItem activity)
		{
			UserAgentItem item = activity.UserAgentItem;
			// Only new user agents are stored, so items already present aren't added twice.
			if (item != null && item.IsNew)
			{
				item.Sequence = UserAgentItemsList.Count;
				UserAgentItemsList.Add(item);
			}
			else if (item != null)
			{
				// Links the entry to the stored agent, as L2SqlContext does, so its UserAgentId is
				// the mapped one.
				activity.UserAgentItem = UserAgentItemsList.FirstOrDefault(ua => ua.UserAgentId == item.UserAgentId);
			}
		}
	}
}
