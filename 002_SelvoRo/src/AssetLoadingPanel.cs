/*
 * Fades a loading panel in and out through its CanvasGroup, keeping at most one running fade so
 * that each new call cancels the previous one.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// панель загрузки ресурсов 
/// </summary>
public class AssetLoadingPanel : MonoBehaviour
{
    private Tween tween;

    public void Show()
    {
        // Killing a running hide fade also drops its completion callback, so the panel is not
        // deactivated after being shown again.
        tween?.Kill();
        
        gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 0;

        tween = GetComponent<CanvasGroup>().DOFade(1, 0.35f);
        tween.onComplete += () => { tween = null;};
    }

    public void Hide()
    {
        tween?.Kill();
        
        GetComponent<CanvasGroup>().alpha = 1;

        tween = GetComponent<CanvasGroup>().DOFade(0, 0.35f);
        tween.onComplete += () =>
        {
            gameObject.SetActive(false);
            tween = null;
        };
    }
}
