using DG.Tweening;
using UnityEngine;

/// <summary>
/// One star of the night sky. It starts hidden, and the sky shows and hides it by fading its sprite.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class Star : MonoBehaviour
{
    public bool IsShowing { get; private set; }

    private void Awake()
    {
        Hide();
    }

    public void Show()
    {
        GetComponent<SpriteRenderer>().DOFade(1, 0);
        IsShowing = true;
    }

    public void Hide()
    {
        GetComponent<SpriteRenderer>().DOFade(0, 0);
        IsShowing = false;
    }
}
