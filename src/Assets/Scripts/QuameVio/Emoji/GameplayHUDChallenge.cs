namespace QuameVio.Emoji
{
    public class GameplayHUDChallenge : GameplayHUDCommon
    {
        /// <summary>
        /// The empty override means the base food-count handling never runs here.
        /// </summary>
        protected override void HandleFoodBubbleCountUpdated(int newValue)
        {
            // This mode doesn't show remaining food left.
        }
    }
}
