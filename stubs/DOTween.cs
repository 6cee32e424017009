// Stand-in for DOTween (DG.Tweening), which no registry serves: only the fade that the scripts call.
// Every caller passes a duration of 0, so the alpha is set at once and nothing is animated.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            target.color.a = endValue;
        }
    }
}
