/*
 * Power-up kinds, with AnyPowerup first at value zero.
 */
namespace QuameVio.BubbleShooter
{
    public enum PowerUpType
    {
        AnyPowerup,
        TimeExtender,
        Bomb,
        Copy,
        Rocket,
        WaveBlast,
        Firework,
        WaterBalloon,
        Speaker
    }
}
