/*
 * Implements the storage context over a LINQ to SQL DomainDataContext opened with the configured
 * connection string. Inserts and deletes are only queued on the data context and reach the
 * database when SubmitChanges runs; ReleaseResources disposes the data context. Before queuing an
 * activity, Add sets up its user agent, queuing an insert if the agent is flagged new or swapping
 * in the stored row otherwise.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Configuration;

namespace ActivityTrackingLog.Storage.Implementations
{
    internal class L2SqlContext : BaseContext
    {
        private DomainDataContext _context;

        public L2SqlContext()
        {
            _context = new DomainDataContext(Config.Storage.ConnectionString);
        }

        public override void ReleaseResources()
        {
            _context.Dispose();
            base.ReleaseResources();
        }

        public override void SubmitChanges()
        {
            _context.SubmitChanges();
        }

        public override IQueryable<T> GetQuery<T>()
        {
            return _context.GetTable<T>().AsQueryable<T>();
        }

        public override void Add(ActivityItem item)
        {
            SaveUserAgentItem(item);
          
            _context.ActivityItems.InsertOnSubmit(item);            
        } 
        
        public override void RemoveAll(Expression<Func<ActivityItem, bool>> predicate)
        {
            // Loads the matching rows into memory and queues each one for deletion.
            List<ActivityItem> list = _context.ActivityItems.Where(predicate).ToList();
            list.ForEach(item => 
            { 
                _context.ActivityItems.DeleteOnSubmit(item); 
            });
        }

        public override int Count()
        {
            return _context.ActivityItems.Count();
        }        

        private void SaveUserAgentItem(ActivityItem item)
        {
            if (item.UserAgentItem != null)
            {
                if (item.UserAgentItem.IsNew)
                {
                    _context.UserAgentItems.InsertOnSubmit(item.UserAgentItem);
                }
                else
                {
                    Guid id = item.UserAgentItem.UserAgentId;
                    // Replaces the agent with the row loaded by this context, so the activity
                    // references a tracked row rather than a separate object. If no row has the
                    // id, FirstOrDefault gives null.
                    item.UserAgentItem = _context.UserAgentItems.Where(ua => ua.UserAgentId == id).FirstOrDefault();
                }
            }
        }
    }
}
