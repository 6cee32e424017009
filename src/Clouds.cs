using DG.Tweening;
using UnityEngine;

/// <summary>
/// The clouds of the sky: every cloud sprite under this object fades together.
/// </summary>
public class Clouds : MonoBehaviour
{
    private float alpha = 1f;

    public float Alpha
    {
        get { return alpha; }
        set
        {
            alpha = value;
            foreach (var cloud in gameObject.GetComponentsInChildren<SpriteRenderer>())
            {
                cloud.DOFade(value, 0);
            }
        }
    }
}
