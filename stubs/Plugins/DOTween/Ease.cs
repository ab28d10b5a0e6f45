// Stand-in for the DOTween tweening library (DG.Tweening): the easing curves.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad
    }
}
