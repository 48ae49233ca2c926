/*
 * Maps one row of the dbo.ActivityTrackingLog table to an object that LINQ to SQL can track,
 * insert and read back, with an optional many-to-one link to a UserAgentItem row. The convenience
 * constructor builds a new log entry: it assigns a fresh Guid key, stamps the current UTC time and
 * normalises the user, host, URL and query text. Every column setter raises PropertyChanging
 * before it writes and PropertyChanged after it writes, so a DataContext can record the old value.
 * The UserAgentItem property and UserAgentItem's attach and detach callbacks call each other,
 * which keeps the foreign key, the reference and the parent's ActivityItems set in agreement.
 * GetDTO flattens the row into an ActivityItemDTO.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Diagnostics;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Data.DTOs;

namespace ActivityTrackingLog.Data
{
    /// <summary>
    /// Entity for one logged activity, keyed by ActivityLogId; Sequence is a separate
    /// database-generated counter and is not the key.
    /// </summary>
    [Serializable]
    [Table(Name = "dbo.ActivityTrackingLog")]
    public class ActivityItem : INotifyPropertyChanging, INotifyPropertyChanged
    {
        int _Sequence;
        System.Guid _ActivityLogId;
        string _ApplicationKey;
        string _ActivityType;
        string _Category;
        string _ActivityCode;
        string _Activity;
        byte _IsPostAction;
        string _UserKey;
        string _ClientHost;
        string _PageUrl;
        string _QueryString;
        /// <summary>
        /// Foreign-key value that mirrors _UserAgentItem; the UserAgentItem setter writes it
        /// directly so that the two cannot drift apart.
        /// </summary>
        System.Nullable<System.Guid> _UserAgentId;
        System.DateTime _TimeUtc;
        /// <summary>
        /// Holds the lazily loaded or explicitly assigned parent user-agent row; UserAgentId's
        /// setter checks HasLoadedOrAssignedValue on it.
        /// </summary>
        EntityRef<UserAgentItem> _UserAgentItem;

        /// <summary>
        /// Parameterless constructor used when LINQ to SQL materialises rows; it sets only the
        /// association, and every column is filled in from the database afterwards.
        /// </summary>
        public ActivityItem()
        {
            // A default EntityRef has neither a loaded nor an assigned value, so UserAgentId can
            // still be set until a parent is attached or loaded.
            _UserAgentItem = default(EntityRef<UserAgentItem>);
        }

        /// <summary>
        /// Creates a new entry ready for insertion; the optional arguments default to false or
        /// null, so those nullable columns are left empty unless supplied.
        /// </summary>
        public ActivityItem(string userKey, string clientHost, string applicationKey, ActivityTypeEnum activityType, string category, string activity, bool isPostAction = false, string activityCode = null, string pageUrl = null, string queryString = null)
        {
            // The primary key is created on the client, so an entry can be referenced before it is
            // submitted.
            ActivityLogId = Guid.NewGuid();
            // UserKey, ClientHost, PageUrl and QueryString all pass through ToLowerTrimSafe, while
            // ApplicationKey, Category, Activity and ActivityCode are stored as given.
            UserKey = userKey.ToLowerTrimSafe();
            ClientHost = clientHost.ToLowerTrimSafe();
            ApplicationKey = applicationKey;
            // The enum's name is stored as text; the column is NOT NULL NVarChar(64).
            ActivityType = activityType.ToString();
            Category = category;
            Activity = activity;
            // The flag is stored as a TinyInt: true becomes 1 and false becomes 0.
            IsPostAction = Convert.ToByte(isPostAction);
            ActivityCode = activityCode;
            PageUrl = pageUrl.ToLowerTrimSafe();
            QueryString = queryString.ToLowerTrimSafe();
            // The time is taken when the object is built, not when it is submitted.
            TimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// IsDbGenerated with AutoSync.Always means the identity value comes from SQL Server and is
        /// copied back into the object after a submit, so a value set here before insert is not
        /// what gets stored.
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
                // Assigning an equal value raises no events, so change tracking sees no
                // modification; every column setter below follows this same pattern.
                if ((this._Sequence != value))
                {
                    // Changing must fire before the field is written so that a tracking
                    // DataContext can capture the original value.
                    this.SendPropertyChanging();
                    this._Sequence = value;
                    this.SendPropertyChanged("Sequence");
                }
            }
        }

        /// <summary>
        /// Primary key used for identity tracking; it comes from the constructor or from the
        /// database, not from an identity column.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ActivityLogId", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
        public System.Guid ActivityLogId
        {
            get
            {
                return this._ActivityLogId;
            }
            set
            {
                if ((this._ActivityLogId != value))
                {
                    this.SendPropertyChanging();
                    this._ActivityLogId = value;
                    this.SendPropertyChanged("ActivityLogId");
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ActivityType", DbType = "NVarChar(64) NOT NULL", CanBeNull = false)]
        public string ActivityType
        {
            get
            {
                return this._ActivityType;
            }
            set
            {
                if ((this._ActivityType != value))
                {
                    this.SendPropertyChanging();
                    this._ActivityType = value;
                    this.SendPropertyChanged("ActivityType");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Category", DbType = "NVarChar(64)")]
        public string Category
        {
            get
            {
                return this._Category;
            }
            set
            {
                if ((this._Category != value))
                {
                    this.SendPropertyChanging();
                    this._Category = value;
                    this.SendPropertyChanged("Category");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ActivityCode", DbType = "NVarChar(15)")]
        public string ActivityCode
        {
            get
            {
                return this._ActivityCode;
            }
            set
            {
                if ((this._ActivityCode != value))
                {
                    this.SendPropertyChanging();
                    this._ActivityCode = value;
                    this.SendPropertyChanged("ActivityCode");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Activity", DbType = "NVarChar(64) NOT NULL", CanBeNull = false)]
        public string Activity
        {
            get
            {
                return this._Activity;
            }
            set
            {
                if ((this._Activity != value))
                {
                    this.SendPropertyChanging();
                    this._Activity = value;
                    this.SendPropertyChanged("Activity");
                }
            }
        }

        /// <summary>
        /// Kept as a byte to match the TinyInt column; GetDTO turns it back into a bool.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsPostAction", DbType = "TinyInt NOT NULL")]
        public byte IsPostAction
        {
            get
            {
                return this._IsPostAction;
            }
            set
            {
                if ((this._IsPostAction != value))
                {
                    this.SendPropertyChanging();
                    this._IsPostAction = value;
                    this.SendPropertyChanged("IsPostAction");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UserKey", DbType = "NVarChar(38)")]
        public string UserKey
        {
            get
            {
                return this._UserKey;
            }
            set
            {
                if ((this._UserKey != value))
                {
                    this.SendPropertyChanging();
                    this._UserKey = value;
                    this.SendPropertyChanged("UserKey");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ClientHost", DbType = "NVarChar(50)")]
        public string ClientHost
        {
            get
            {
                return this._ClientHost;
            }
            set
            {
                if ((this._ClientHost != value))
                {
                    this.SendPropertyChanging();
                    this._ClientHost = value;
                    this.SendPropertyChanged("ClientHost");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PageUrl", DbType = "VarChar(256)")]
        public string PageUrl
        {
            get
            {
                return this._PageUrl;
            }
            set
            {
                if ((this._PageUrl != value))
                {
                    this.SendPropertyChanging();
                    this._PageUrl = value;
                    this.SendPropertyChanged("PageUrl");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_QueryString", DbType = "VarChar(1024)")]
        public string QueryString
        {
            get
            {
                return this._QueryString;
            }
            set
            {
                if ((this._QueryString != value))
                {
                    this.SendPropertyChanging();
                    this._QueryString = value;
                    this.SendPropertyChanged("QueryString");
                }
            }
        }

        /// <summary>
        /// Nullable foreign key to UserAgentItem.UserAgentId; null means no user agent is linked.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UserAgentId", DbType = "UniqueIdentifier")]
        public System.Nullable<System.Guid> UserAgentId
        {
            get
            {
                return this._UserAgentId;
            }
            set
            {
                if ((this._UserAgentId != value))
                {
                    // Once the parent reference is loaded or assigned, the key can only change
                    // through the UserAgentItem property, otherwise the key and the reference
                    // could name different rows.
                    if (this._UserAgentItem.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._UserAgentId = value;
                    this.SendPropertyChanged("UserAgentId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TimeUtc", DbType = "DateTime NOT NULL")]
        public System.DateTime TimeUtc
        {
            get
            {
                return this._TimeUtc;
            }
            set
            {
                if ((this._TimeUtc != value))
                {
                    this.SendPropertyChanging();
                    this._TimeUtc = value;
                    this.SendPropertyChanged("TimeUtc");
                }
            }
        }

        /// <summary>
        /// Many-to-one side of the link; the parent's ActivityItems set is the other side, and both
        /// share the name UserAgentItem_ActivityItem.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "UserAgentItem_ActivityItem", Storage = "_UserAgentItem", ThisKey = "UserAgentId", OtherKey = "UserAgentId", IsForeignKey = true, DeleteRule = "SET NULL")]
        public UserAgentItem UserAgentItem
        {
            get
            {
                return this._UserAgentItem.Entity;
            }
            set
            {
                UserAgentItem previousValue = this._UserAgentItem.Entity;
                // The second test lets a first assignment go ahead even when it is null, which
                // marks the reference as assigned.
                if (((previousValue != value)
                            || (this._UserAgentItem.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    // The reference is cleared before removal because Remove calls the parent's
                    // detach callback, which sets this property to null again; with the field
                    // already null and assigned, that nested call finds no change and returns at
                    // once instead of recursing.
                    if ((previousValue != null))
                    {
                        this._UserAgentItem.Entity = null;
                        previousValue.ActivityItems.Remove(this);
                    }
                    // The new parent is stored before Add so that the attach callback's nested
                    // assignment of the same parent finds no change and does nothing.
                    this._UserAgentItem.Entity = value;
                    if ((value != null))
                    {
                        value.ActivityItems.Add(this);
                        // The key is written to the field directly, because the UserAgentId setter
                        // would now throw; for this reason no separate UserAgentId change event is
                        // raised.
                        this._UserAgentId = value.UserAgentId;
                    }
                    else
                    {
                        // Detaching also clears the foreign key, so submitting stores NULL in
                        // UserAgentId.
                        this._UserAgentId = default(Nullable<System.Guid>);
                    }
                    this.SendPropertyChanged("UserAgentItem");
                }
            }
        }

        /// <summary>
        /// One shared instance with an empty property name is reused for every Changing
        /// notification rather than allocating one per change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners that some property is about to change, without naming it; nothing
        /// happens when there are no listeners.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name; callers pass the property's own name.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        ///  Gets a lightwieght copy
        /// </summary>
        public ActivityItemDTO GetDTO()
        {
            // Copies only the column values; the parent object is not copied, only its
            // UserAgentId, and Convert.ToBoolean maps any non-zero IsPostAction to true, so 0
            // gives false and 1 or 2 give true.
            return new ActivityItemDTO
            {
                Sequence = Sequence,
                ActivityLogId = this.ActivityLogId,
                ApplicationKey = this.ApplicationKey,
                ActivityType = this.ActivityType,
                Category = this.Category,
                ActivityCode = this.ActivityCode,
                Activity = this.Activity,
                IsPostAction = Convert.ToBoolean(this.IsPostAction),
                UserKey = this.UserKey,
                ClientHost = this.ClientHost,
                PageUrl = this.PageUrl,
                QueryString = this.QueryString,
                UserAgentId = this.UserAgentId,
                TimeUtc = this.TimeUtc
            };
        }
    }
}
