namespace Infrastructure.Shared.Enums
{
    public enum PlanningRegistrationStatus
    {
        No,
        NotStarted,
        Running,
        Paused,
        Progress,
        Stopped,
        Finished
    }
}
