/// <summary>
/// Static gameplay tuning values: drop score, five pop score tiers, booster and frenzy multipliers,
/// the frenzy additive, level start time, and heart purchase, cap and refill amounts.
/// </summary>
public static class GamePlayConsts 
{
    public static float DROP_SCORE = 50;
    public static float[] POP_SCORES = { 25, 50, 100, 250, 500};

    public static float BASE_SCORE_BOOSTER_MULTIPLIER = 1.1f;

    public static float BASE_FRENZY_MODE_MULTIPLIER = 1.5f;

    public static float SET_COLLECTED_FRENZY_MODE_ADDITIVE = 0.1f;

    public static float LEVEL_START_TIME = 60;

    public static int HEARTS_PURCHASED = 5;

    public static int MAX_HEARTS = 999;

    public static int MAX_HEARTS_REFILL_VALUE = 8;
}
