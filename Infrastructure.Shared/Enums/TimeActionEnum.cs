/*
 * The two actions on running time: pausing it and resuming it.
 */
namespace Infrastructure.Shared.Enums
{
    public enum TimeActionEnum
    {
        Pause,
        Resume
    }
}
