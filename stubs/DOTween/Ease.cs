// Stand-in for DOTween's DG.Tweening.Ease (tweens run by the frame loop, see DESIGN.md).
namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        InBack,
        OutBounce
    }
}
