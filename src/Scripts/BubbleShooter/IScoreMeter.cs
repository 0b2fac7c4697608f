/*
 * Score meter state: one fill amount and a fill value for each of three stars.
 */
namespace QuameVio.BubbleShooter
{
    public interface IScoreMeter
    {
        float star1Fill { get; set; }
        float star2Fill { get; set; }
        float star3Fill { get; set; }
        float fillAmount { get; set; }
    }
}
