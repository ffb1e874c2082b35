/*
 * Credits panel that, on Show, slides and resizes its RectTransform into view and fades in two
 * images. Hide tweens position and size back out and fades the images faster, calling the base
 * Hide only when the resize completes, so the panel stays interactive until then. OnOpenUrl opens
 * whatever URL a UI event passes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Menu_Credits : Menu
{
    public Image image1, image2;
    public override void Show()
    {
        base.Show();
        RectTransform rectTransform = (RectTransform)transform;
        rectTransform.DOAnchorPos( new Vector2( 0, -250 ), 0.25f ).SetEase(Ease.InOutCirc );
        rectTransform.DOSizeDelta( new Vector2( 0, -700 ), 0.25f ).SetEase(Ease.InOutCirc );

        image1.DOFade(1f, .25f);
        image2.DOFade(1f, .25f);
    }

    public override void Hide()
    {
        RectTransform rectTransform = (RectTransform)transform;

        rectTransform.DOAnchorPos( new Vector2( 0, -405 ), 0.25f ).SetEase(Ease.OutCirc );
        rectTransform.DOSizeDelta( new Vector2( 0, -1190 ), 0.25f ).SetEase(Ease.OutCirc ).OnComplete( ( )=> {base.Hide( );} );
        image1.DOFade(0f, .1f);
        image2.DOFade(0f, .1f);
    }

    public void OnOpenUrl(string url)
    {
    	Application.OpenURL(url);
    }
}
