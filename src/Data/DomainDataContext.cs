/*
 * LINQ to SQL data context that exposes the activity and user-agent tables, with the mapping read
 * from attributes on the entity classes. Each constructor takes or builds a connection, and those
 * without a mapping argument reuse one shared attribute-based mapping source.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using ActivityTrackingLog.Properties;

namespace ActivityTrackingLog.Data
{
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name="UMBDEV")]
	public class DomainDataContext : System.Data.Linq.DataContext
	{
		/// <summary>
		/// Created once and shared by every context built without an explicit mapping, so attribute
		/// metadata is not rebuilt for each new context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// Takes its connection string from the application settings.
        /// </summary>
        public DomainDataContext() : 
            base(Settings.Default.UMBDEVConnectionString1, mappingSource)
        {
        }

        public DomainDataContext(string connection) : 
                base(connection, mappingSource)
        {
        }
			
		public DomainDataContext(IDbConnection connection) : 
				base(connection, mappingSource)
        {
        }
			
		/// <summary>
		/// The parameter hides the static field, so the caller's mapping is used, not the shared
		/// one.
		/// </summary>
		public DomainDataContext(string connection, MappingSource mappingSource) : 
				base(connection, mappingSource)
        {
        }
			
		public DomainDataContext(IDbConnection connection, MappingSource mappingSource) : 
				base(connection, mappingSource)
        {
        }

        internal System.Data.Linq.Table<ActivityItem> ActivityItems
        {
            // Each read calls GetTable again rather than caching the result in a field.
            get { return this.GetTable<ActivityItem>(); }
        }

        internal System.Data.Linq.Table<UserAgentItem> UserAgentItems
        {
            get { return this.GetTable<UserAgentItem>(); }
        }
    }
}
