/*
 * Lists the states a task can report: Init, Running, Done, Cancelled or Error.
 */
namespace CielaSpike
{
    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error
    }
}
