/*
 * Opens a URL in a UniWebView framed by a panel and plays show and hide animations around it.
 * showWebview creates a new web view object on each call, and isShow blocks a second one while a
 * page is open. The close button asks the live web view to close, and its OnShouldClose handler
 * resets isShow, plays the hide animation and drops the reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class Webview : MonoBehaviour
{
    public GameObject Root;
    public Animator webAnim;
    public UniWebView webView;
    public RectTransform webviewPanel;
    public Button btnClose;
    public bool isShow;
    void Awake() { 
    }
    void Start()
    {
        // With no live web view, the button only plays the hide animation and clears the flag.
        btnClose.onClick.AddListener(() => {
            if(webView != null)
            {
                webView.InternalOnShouldClose();
            } else
            {
                webAnim.Play("HideWebview");
                isShow = false;
            }
        });
    }

    public void showWebview(string urls)
    {
        // Calls made while a page is already shown do nothing.
        if (!isShow)
        {
            webAnim.Play("ShowWebview");
            isShow = true;

            GameObject _GameObject = new GameObject("UniWebView");
            webView = _GameObject.AddComponent<UniWebView>();
            // The web view takes its on-screen frame from webviewPanel.
            webView.ReferenceRectTransform = webviewPanel;
            webView.SetBackButtonEnabled(enableBackButton: true);
            webView.SetShowSpinnerWhileLoading(show: true);
            webView.Load(urls);
            webView.Show();
            webView.OnPageFinished += (view, statusCode, url) =>
            {
                Debug.Log("Uniwebview: Page Finished");
            };

            webView.OnShouldClose += (view) =>
            {
                isShow = false;
                webAnim.Play("HideWebview");
                webView = null;
                // Returning true lets the web view go ahead and close.
                return true;
            };
        }
    }
    void Update()
    {
        
    }
}
