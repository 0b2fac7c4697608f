// Stand-in for DOTween's DG.Tweening.TweenCallback (tweens run by the frame loop, see DESIGN.md).
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
