namespace Infrastructure.Shared.Enums
{
    public enum PlanningRegistrationStatus
    {
        No,
        Progress,
        Stopped,
        Finished,

        /// <summary>The names the planning list's day bar gives the states TimeRegistrationManager sets.</summary>
        NotStarted = No,
        Running = Progress,
        Paused = Stopped
    }
}
