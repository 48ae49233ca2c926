/*
 * Base storage context whose virtual members either do nothing or throw NotImplementedException;
 * derived contexts override them to reach real storage. Disposing it only calls ReleaseResources,
 * so cleanup belongs in that override.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using ActivityTrackingLog.Data;

namespace ActivityTrackingLog.Storage
{
    internal class BaseContext: IDisposable
    {
        public BaseContext()
        {
        }

        public virtual void ReleaseResources()
        {
        }

        /// <summary>
        /// Enables using blocks: disposal goes through the virtual ReleaseResources.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseResources();
        }

        public virtual void SubmitChanges()
        {
        }

        /// <summary>
        /// GetQuery and Count throw unless a subclass overrides them.
        /// </summary>
        public virtual IQueryable<T> GetQuery<T>() where T: class
        {
            throw new NotImplementedException();
        }

        public virtual void Add(ActivityItem item)
        {
        }

        public virtual void RemoveAll(Expression<Func<ActivityItem, bool>> predicate)
        {
        }

        public virtual int Count()
        {
            throw new NotImplementedException();
        }
    }
}
