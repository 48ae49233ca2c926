/*
 * Keeps log and user-agent entries in two process-wide static lists that InMemoryContext reads and
 * writes. Each GetContext call creates a fresh context over those same lists, so entries last
 * until the process ends.
 */
using System.Collections.Generic;
using ActivityTrackingLog.Data;

namespace ActivityTrackingLog.Storage.Implementations
{
	class InMemoryRepository : BaseRepository
	{
		static List<ActivityItem> _activityListStorage;
		static List<UserAgentItem> _userAgentListStorage;

		public static List<ActivityItem> ActivityListStorage { get => _activityListStorage;  }
		public static List<UserAgentItem> UserAgentListStorage { get => _userAgentListStorage; }

		static InMemoryRepository()
		{
			_activityListStorage = new List<ActivityItem>();
			_userAgentListStorage = new List<UserAgentItem>();
		}

		protected override BaseContext GetContext()
		{
			return new InMemoryContext();
		}
	}
}
