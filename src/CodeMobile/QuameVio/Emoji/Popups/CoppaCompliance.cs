namespace QuameVio.Emoji
{
    // The age the player gave at the age gate (kept in the player's profile); under 13 counts as under age.
    public static class CoppaCompliance
    {
        private const int MIN_AGE = 13;

        public static int CurrentAge
        {
            get { return SaveService.Instance.playerData.playerAge; }
            set { SaveService.Instance.playerData.playerAge = value; }
        }

        public static bool AgeHasBeenSet
        {
            get { return CurrentAge > 0; }
        }

        public static bool IsUnderAge
        {
            get { return AgeHasBeenSet && CurrentAge < MIN_AGE; }
        }

        public static bool IsOverAge
        {
            get { return AgeHasBeenSet && CurrentAge >= MIN_AGE; }
        }
    }
}
