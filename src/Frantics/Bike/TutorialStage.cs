namespace Frantics.Bike
{
    /// <summary>
    /// The values of the TutorialStage enum are arranged in the order they appear during the tutorial.
    /// This is because we need to be able to check if something is true currently OR has been true in the past
    /// eg. is it past the second stage
    /// </summary>
    public enum TutorialStage
    {
        /// <summary>
        /// Stages are compared by order, so insert new ones where they occur.
        /// </summary>
        First,
        Second,
        Third,
        Fourth
    }
}
