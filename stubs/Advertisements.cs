// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that is not rebuilt: the
// rider imports it and calls nothing in it.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}
