// Stand-in for DOTween (DG.Tweening): the rider imports it and calls nothing in it.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
