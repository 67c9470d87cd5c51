/*
 * Reasons that can be given for a location check registration problem.
 */
namespace Infrastructure.Shared.Enums
{
    public enum LocationCheckRegistrationProblem
    {
        CantReachTag,
        TagNotWorking,
        ForgotToStop,
        ProblemOccured
    }
}
