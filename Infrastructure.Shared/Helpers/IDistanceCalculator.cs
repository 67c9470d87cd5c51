namespace Infrastructure.Shared.Helpers
{
    public interface IDistanceCalculator
    {
        /// <summary>
        /// The distance between two positions in kilometres.
        /// </summary>
        double GetDistance(Coordinates from, Coordinates to);
    }
}
