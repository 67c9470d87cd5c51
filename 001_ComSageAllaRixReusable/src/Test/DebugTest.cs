namespace Com.Sage.AllaRix.Reusable.Test
{
    /// <summary>
    /// <description>Test class for debug check and CoverageTest (<b>DON'T THIS CLASS KEEP IN THE BUILD</b>).
    /// 	Version 0.4
    /// </description>
    /// </summary>
    public class DebugTest
    {
        /// <summary>
        /// Overflows silently at int.MaxValue, giving int.MinValue in an unchecked context.
        /// </summary>
        public int GetIntPlusOne(int a)
        {
            return a + 1;
        }
    }
}
