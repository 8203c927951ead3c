/*
 * Grants, renews and releases per-task edit locks in a static list. SetObjectLock claims a task
 * for a user, RefreshLock moves a held lock's expiry one minute ahead, FreeLock removes it, and
 * FreeDeadObjectLocks removes every expired lock and returns the affected task IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GalveRixLib
{
    /// <summary>
    /// Keeps in memory, per process, which user is editing which task; each user holds at most one
    /// lock and every lock carries an expiry time (TOD). The public methods run one at a time, as
    /// request threads call them together.
    /// </summary>
    public class LockService
    {
        /// <summary>
        /// Shared by all callers; it is changed only inside the synchronized public methods.
        /// </summary>
        private static List<ObjectLock> LockedObjects = new List<ObjectLock>();
        private static bool IsLocked(Guid User_ID, Guid Task_ID)
        {
            // Only another user's unexpired lock blocks; an expired lock that has not been swept
            // yet does not count.
            return LockedObjects.Any(l => l.TaskId == Task_ID && l.UserId != User_ID && l.TOD > DateTime.Now);
        }


        private static bool IsOwnedByUser(Guid User_ID, Guid Task_ID)
        {
            // Ignores TOD, so an expired but not yet swept lock still counts as owned and can be
            // refreshed or freed.
            return LockedObjects.Any(l => l.TaskId == Task_ID && l.UserId == User_ID);
        }

        private static ObjectLock GetObjectLock(Guid User_ID, Guid Task_ID)
        {
            return LockedObjects.Find(l => l.TaskId == Task_ID && l.UserId == User_ID);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool SetObjectLock(Guid User_ID, Guid Task_ID)
        {
            // The user's previous lock is dropped even when the request fails: a user holding task
            // 1 who asks for task 2, held by someone else, gets false and ends up holding nothing.
            LockedObjects.RemoveAll(l => l.UserId == User_ID);
            if (!IsLocked(User_ID, Task_ID))
            {
                LockedObjects.Add(new ObjectLock(User_ID, Task_ID));
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool RefreshLock(Guid User_ID, Guid Task_ID)
        {
            if (IsOwnedByUser(User_ID, Task_ID))
            {
                GetObjectLock(User_ID, Task_ID).TOD = DateTime.Now.AddMinutes(1.0);
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool FreeLock(Guid User_ID, Guid Task_ID)
        {
            if (IsOwnedByUser(User_ID, Task_ID))
            {
                LockedObjects.Remove(GetObjectLock(User_ID, Task_ID));
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static List<Guid> FreeDeadObjectLocks()
        {
            List<Guid> list = new List<Guid>();
            // Iterates over a copy because FreeLock removes entries from LockedObjects, and
            // changing a list during its own foreach throws.
            foreach (ObjectLock current in new List<ObjectLock>(LockService.LockedObjects))
            {
                if (DateTime.Now > current.TOD)
                {
                    // Calling another synchronized method here works because the monitor already
                    // held by this thread is reentrant.
                    LockService.FreeLock(current.UserId, current.TaskId);
                    list.Add(current.TaskId);
                }
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ObjectLock GetObjectLockUserID(Guid Task_ID)
        {
            // Returns the first lock on the task, which may already be expired, or null when none
            // exists.
            return LockedObjects.Find(l => l.TaskId == Task_ID);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ObjectLock GetObjectLockTaskID(Guid User_ID)
        {
            return LockedObjects.Find(l => l.UserId == User_ID);
        }
    }
}
