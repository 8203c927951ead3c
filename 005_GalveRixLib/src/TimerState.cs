/*
 * Holds one integer counter in a class instance that callers can share and update.
 */
namespace GalveRixLib
{
    public class TimerState
    {
        public int Counter;
    }
}
