using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace ActivityTrackingLog.Data.DTOs
{
	[DataContract]
	public class ActivityItemDTO
	{
		[DataMember]
		public int Sequence { get; set; }

		[DataMember]
		public Guid ActivityLogId { get; set; }

		[DataMember]
		public string ApplicationKey { get; set; }

		[DataMember]
		public string ActivityType { get; set; }

		[DataMember]
		public string Category { get; set; }

		[DataMember]
		public string ActivityCode { get; set; }

		[DataMember]
		public string Activity { get; set; }

		[DataMember]
		public bool IsPostAction { get; set; }

		[DataMember]
		public string UserKey { get; set; }

		[DataMember]
		public string ClientHost { get; set; }

		[DataMember]
		public string PageUrl { get; set; }

		[DataMember]
		public string QueryString { get; set; }

		[DataMember]
		public Guid? UserAgentId { get; set; }

		[DataMember]
		public DateTime TimeUtc { get; set; }
		
		/// <summary>
		/// Derived from TimeUtc, so the serializer writes it and the empty setter ignores it on
		/// read; the fixed format and the invariant culture keep it culture-independent, e.g.
		/// 03/07/2024 14:05:09.123.
		/// </summary>
		[DataMember]
		public string TimeUtcStr { get { return TimeUtc.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture); } private set { } }
	}
}
