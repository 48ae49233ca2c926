/*
 * Builds one log repository from the type name in the storage section when the type is first used,
 * and returns that same instance on every read.
 */
using System;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Storage;
using ActivityTrackingLog.Storage.Implementations;

namespace ActivityTrackingLog
{
	static class Factory
	{
		static ILogRepository _repository;

		static Factory()
		{
			// An unresolvable name gives null here, and the next line then throws.
			Type t = Type.GetType(Config.Storage.Type);
			_repository = CreateInstance<ILogRepository>(t);
		}

		public static ILogRepository LogRepository { get => _repository; }

		static T CreateInstance<T>(Type t)
        {
            return (T)Activator.CreateInstance(t);
        }
	}
}
