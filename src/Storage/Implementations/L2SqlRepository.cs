namespace ActivityTrackingLog.Storage.Implementations
{
	/// <summary>
	/// SQL Server storage through LINQ to SQL; the connection string comes from the storage section.
	/// </summary>
	class L2SqlRepository : BaseRepository
	{
		protected override BaseContext GetContext()
		{
			return new L2SqlContext();
		}
	}
}
