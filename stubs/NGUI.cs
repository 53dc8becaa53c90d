// Stand-ins for the NGUI interface kit, not NGUI itself: nothing is drawn; the widgets hold the state
// that the scripts set, and TweenAlpha fades a widget's alpha over game time.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 24;
}

public class UISprite : UIWidget
{
    public string spriteName = "";
}

public class UISlider : MonoBehaviour
{
    public float value;
    public UIWidget foregroundWidget;
}

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class TweenAlpha : MonoBehaviour
{
    private UIWidget widget;
    private float from, to, duration, elapsed;

    /// <summary>Fades the widget on go from its current alpha to alpha, at once for duration 0.</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
        TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        tween.widget = go.GetComponent<UIWidget>();
        tween.from = tween.widget.color.a;
        tween.to = alpha;
        tween.duration = duration;
        tween.elapsed = 0;
        if (duration <= 0) {
            tween.widget.color.a = alpha;
        }
        return tween;
    }

    private void Update() {
        if (elapsed < duration) {
            elapsed += Time.deltaTime;
            widget.color.a = from + (to - from) * Mathf.Clamp(elapsed / duration, 0, 1);
        }
    }
}
