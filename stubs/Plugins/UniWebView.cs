// Stand-in for the in-app browser plug-in: keeps the loaded URL and raises its page and close events; no page is drawn.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageFinishedDelegate OnPageFinished;
    public event ShouldCloseDelegate OnShouldClose;

    public RectTransform ReferenceRectTransform;
    public string url;
    public bool shown;
    bool finished;

    public void SetBackButtonEnabled(bool enableBackButton) { }

    public void SetShowSpinnerWhileLoading(bool show) { }

    public void Load(string url)
    {
        this.url = url;
        finished = false;
    }

    public void Show() { shown = true; }

    void Update()
    {
        if (!shown || finished || url == null) return;
        finished = true;
        OnPageFinished?.Invoke(this, 200, url);
    }

    public void InternalOnShouldClose()
    {
        if (OnShouldClose != null && !OnShouldClose(this)) return;
        shown = false;
        Destroy(gameObject);
    }
}
