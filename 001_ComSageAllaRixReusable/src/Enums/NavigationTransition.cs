namespace Com.Sage.AllaRix.Reusable.Enums
{
    /// <summary>
    /// The direction of the navigation transition
    /// </summary>
    public enum NavigationTransition
    {
        /// <summary>
        /// No transition.
        /// </summary>
        None,
        /// <summary>
        /// New page floats in from the bottom.
        /// </summary>
        FloatFromBottom,
        /// <summary>
        /// Page fades in.
        /// </summary>
        Fade
    };
}
