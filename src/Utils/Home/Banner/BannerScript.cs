/*
 * Rebuilds a banner strip on each call. Earlier clones are destroyed first. Then each banner gets
 * a clone of the bannerView template under content, with its image loaded by a coroutine, and a
 * click handler that opens the banner's link in the given webview.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;

namespace Utils.Home.Banner
{
    public class BannerScript : MonoBehaviour
    {
        [SerializeField] private GameObject content;
        [SerializeField] private RawImage bannerView;
        [SerializeField] private Sprite loadingSprite, errorSprite;
        private readonly List<RawImage> shown = new List<RawImage>();

        public void InitBanner(List<DefaultNamespace.Banner> banners, UserProfile profile, Webview webview)
        {
            // Clones from the previous call are removed first, so repeated calls replace banners
            // instead of stacking them.
            foreach (var old in shown)
            {
                Destroy(old.gameObject);
            }
            shown.Clear();
            foreach (var banner in banners)
            {
                var image = Instantiate(bannerView, content.transform);
                // A clone copies the template's active state, so each clone is switched on
                // explicitly.
                image.gameObject.SetActive(true);
                shown.Add(image);
                StartCoroutine(WidgetUtils.LoadImageUrl(image, banner, loadingSprite, errorSprite));
                var button = image.GetComponent<Button>();
                if (button == null)
                {
                    button = image.gameObject.AddComponent<Button>();
                }
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    // A banner with a null or empty link is still shown, but a click on it does
                    // nothing.
                    if (!string.IsNullOrEmpty(banner.link))
                    {
                        webview.showWebview(banner.link);
                    }
                });
            }
        }
    }
}
