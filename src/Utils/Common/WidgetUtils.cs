/*
 * Static helpers that put sprites from Resources, or textures downloaded with WWW, into UI images.
 * The download methods are coroutines. Each one shows the loading sprite, waits on the request,
 * and then puts in either the downloaded texture or the error sprite. The RawImage overload also
 * keeps its results in the Constance.Banners cache, keyed by banner id.
 */
using System.Collections;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.UI;

namespace Utils.Common
{
    public class WidgetUtils
    {
        public static Sprite getSpriteSticky(string folder, string icon)
        {

            // Replace removes every ".png" in the name, because Resources paths have no extension.
            // A missing asset gives a null sprite.
            var kind = icon.Replace(".png", "");
            return Resources.Load<Sprite>(folder + "/" + kind);
        }


        public static IEnumerator LoadImageUrl(Image image, string url, Sprite loading = null, Sprite error = null)
        {
            if (url == null)
            {
                // Waits one frame before showing the error sprite.
                yield return null;
                image.sprite = error;
            }
            else
            {
                image.sprite = loading;
                using WWW www = new WWW(url);
                yield return www;
                // On success the sprite covers the whole texture and its pivot is the bottom-left
                // corner.
                if (www.error != null)
                    image.sprite = error;
                else
                    image.sprite = Sprite.Create(www.texture,
                    new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
            }
        }

        public static IEnumerator LoadMultipleImageUrl(Image image,Image image1, string url, Sprite loading = null, Sprite error = null)
        {
            if (url == null)
            {
                yield return null;
                image.sprite = error;
                image1.sprite = error;
			}
            else
            {
                image.sprite = loading;
                image1.sprite = loading;
				using WWW www = new WWW(url);
                yield return www;
                if (www.error != null)
                {
                    image.sprite = error;
                    image1.sprite = error;                    
				}                  
                else
                {
	                image.sprite = Sprite.Create(www.texture,
		                new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
	                image1.sprite = Sprite.Create(www.texture,
		                new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
				}
            }
        }

        //--------------- LoadImage for Banner --------------
        public static IEnumerator LoadImageUrl(RawImage image, Banner banner, Sprite loading, Sprite error)
        {
            Banner value;
            // A cache hit sets the texture at once and does not yield.
            if (Constance.Banners.TryGetValue(banner.Id, out value))
                image.texture = value.Texture;
            else if (banner.UrlImage == null)
            {
                yield return null;
                image.texture = error.texture;
                banner.Texture = error.texture;
                // A missing URL is cached with the error texture, so later calls for this id go
                // straight to it.
                Constance.Banners[banner.Id] = banner;
            }
            else
            {
                image.texture = loading.texture;
                using WWW www = new WWW(banner.UrlImage);
                yield return www;
                if (www.error == null)
                {
                    banner.Texture = www.texture;
                    Constance.Banners[banner.Id] = banner;
                }
                else
                {
                    // A failed download is not cached, so the next call for this id tries again.
                    banner.Texture = error.texture;
                }

                image.texture = banner.Texture;
            }
        }

        /// <summary>
        /// The texture comes back as the last yielded value. For a null URL that is the error
        /// texture; otherwise the request is yielded first so it completes, followed by the
        /// downloaded or error texture.
        /// </summary>
        public static IEnumerator GetUrlTexture(string url, Sprite error)
        {
            if (url == null)
                yield return error.texture;
            else
            {
                using var www = new WWW(url);
                yield return www;
                yield return (www.error != null) ? error.texture : www.texture;
            }
        }
    }
}
