/*
 * Pairs an update kind with the task content it carries.
 */
namespace GalveRixLib
{
    public class TaskUpdateInfo
    {
        public UpdateInfo Type;
        public FJob TaskContent;
    }
}
