/*
 * Maps a row of dbo.ActivityTrackingUserAgent, which stores a user-agent string with a hash and
 * application key, to an object that LINQ to SQL can track. The constructor creates the
 * ActivityItems set with attach and detach callbacks; these set each child's UserAgentItem
 * reference, which in turn updates that child's UserAgentId foreign key. IsNew and FullHash are
 * not mapped to columns and exist only in memory.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using ActivityTrackingLog.Utils;

namespace ActivityTrackingLog.Data
{
    /// <summary>
    /// Parent side of the UserAgentItem_ActivityItem link, keyed by UserAgentId.
    /// </summary>
    [Serializable]
    [Table(Name = "dbo.ActivityTrackingUserAgent")]
    public class UserAgentItem : INotifyPropertyChanging, INotifyPropertyChanged
    {
        int _Sequence;
        System.Guid _UserAgentId;
        string _ApplicationKey;
        string _Hash;
        string _AgentString;
        /// <summary>
        /// Child activity rows whose UserAgentId equals this row's key; the set is created once in
        /// the constructor and never replaced.
        /// </summary>
        EntitySet<ActivityItem> _ActivityItems;

        public UserAgentItem()
        {
            // The callbacks run whenever an item is added to or removed from the set, so adding an
            // ActivityItem here also points that item back at this parent.
            _ActivityItems = new EntitySet<ActivityItem>(new Action<ActivityItem>(this.attach_ActivityItems), new Action<ActivityItem>(this.detach_ActivityItems));
        }
        /// <summary>
        /// Identity value generated by SQL Server and copied back after a submit through
        /// AutoSync.Always.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Sequence", AutoSync = AutoSync.Always, DbType = "Int NOT NULL IDENTITY", IsDbGenerated = true)]
        public int Sequence
        {
            get
            {
                return this._Sequence;
            }
            set
            {
                if ((this._Sequence != value))
                {
                    this.SendPropertyChanging();
                    this._Sequence = value;
                    this.SendPropertyChanged("Sequence");
                }
            }
        }

        /// <summary>
        /// Primary key and the target of ActivityItem.UserAgentId; it is not generated by the
        /// database, so it must be set before insertion.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UserAgentId", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
        public System.Guid UserAgentId
        {
            get
            {
                return this._UserAgentId;
            }
            set
            {
                if ((this._UserAgentId != value))
                {
                    this.SendPropertyChanging();
                    this._UserAgentId = value;
                    this.SendPropertyChanged("UserAgentId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ApplicationKey", DbType = "NVarChar(64)")]
        public string ApplicationKey
        {
            get
            {
                return this._ApplicationKey;
            }
            set
            {
                if ((this._ApplicationKey != value))
                {
                    this.SendPropertyChanging();
                    this._ApplicationKey = value;
                    this.SendPropertyChanged("ApplicationKey");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Hash", DbType = "VarChar(900)")]
        public string Hash
        {
            get
            {
                return this._Hash;
            }
            set
            {
                if ((this._Hash != value))
                {
                    this.SendPropertyChanging();
                    this._Hash = value;
                    this.SendPropertyChanged("Hash");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AgentString", DbType = "NVarChar(MAX)")]
        public string AgentString
        {
            get
            {
                return this._AgentString;
            }
            set
            {
                if ((this._AgentString != value))
                {
                    this.SendPropertyChanging();
                    this._AgentString = value;
                    this.SendPropertyChanged("AgentString");
                }
            }
        }

        /// <summary>
        /// One-to-many side of the link; ActivityItem.UserAgentItem is the many-to-one side.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "UserAgentItem_ActivityItem", Storage = "_ActivityItems", ThisKey = "UserAgentId", OtherKey = "UserAgentId")]
        public EntitySet<ActivityItem> ActivityItems
        {
            get
            {
                return this._ActivityItems;
            }
            set
            {
                // Replaces the contents of the existing set instead of the set itself, so the
                // callbacks wired in the constructor stay in place.
                this._ActivityItems.Assign(value);
            }
        }

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs when an item is added to ActivityItems; the item's own setter sets its UserAgentId
        /// and finds no change when it calls back into this set.
        /// </summary>
        private void attach_ActivityItems(ActivityItem entity)
        {
            this.SendPropertyChanging();
            entity.UserAgentItem = this;
        }

        /// <summary>
        /// Runs when an item is removed; assigning null clears the child's UserAgentId, so the row
        /// is stored with no user agent.
        /// </summary>
        private void detach_ActivityItems(ActivityItem entity)
        {
            this.SendPropertyChanging();
            entity.UserAgentItem = null;
        }


        /// <summary>
        /// Plain flag with no column mapping; nothing in this class sets or reads it, and it is
        /// never stored.
        /// </summary>
        public bool IsNew { get; set; }

        public string FullHash
        {
            get
            {
                // Joins Hash and ApplicationKey with a comma, so Hash "abc" with ApplicationKey
                // "web" gives "abc,web", and a null ApplicationKey gives "abc,".
                return String.Format("{0},{1}",Hash,ApplicationKey);
            }
        }
    }
}
