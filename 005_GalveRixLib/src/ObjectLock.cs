/*
 * Pairs a user ID with a task ID, and at construction sets TOD to the local time one minute ahead.
 */
using System;

public class ObjectLock
{
    #region Public Fields

    public Guid TaskId;
    public DateTime TOD;
    public Guid UserId;

    #endregion Public Fields

    #region Public Constructors

    public ObjectLock(Guid userId, Guid taskId)
    {
        UserId = userId;
        TaskId = taskId;
        TOD = DateTime.Now.AddMinutes(1);
    }

    #endregion Public Constructors
}
