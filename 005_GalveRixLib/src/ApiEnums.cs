using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Policy;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace GalveRixLib
{
    /// <summary>
    /// Represents the result of a request.
    /// </summary>
    public enum ApiResult
    {
        Success,
        SessionTimeout,
        LoginFailed,
        MapNotFound,
        TaskNotFound,
        WfNotFound,
        ReadOnly,
        FileExists,
        FileNotExists,
        Unknown,
        Error,
        OK,
        Failed,
        Init,
        Invalid,
        Denied,
        internalERR,
        invalidData,
        InvalidUser,
        BadRequest,
        NoFile,
        NoLogin,
        InvalidContent,
        EA_SUCCESS,
        EA_MODULE_NOTFOUND,
        EA_DBO_FILE_NOT_EXIST,
        EA_PERM_ACCESS_DENIED,
        EA_UNKNOWN_ERR
    }
    /// <summary>
    /// Represents the update info for something.
    /// </summary>
    public enum UpdateInfo
    {
        delete,
        update,
        added,
        nothing
    }
    /// <summary>
    /// Represents the possible options to get a permission resolved.
    /// </summary>
    public enum permission
    {
        IsOwnTask,
        DeputyPermission,
        SuperUserPermission,
        SuperUserReadOnlyPermission,
        AdminReadOnlyPermission,
        GroupPermission,
        LockedTask,
        AdminPermission,
        FinishedTask,
        NoPermission
    }
}
