// Stand-in for the UI-extensions TextPic: a Text whose links raise onHrefClick with the link name.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class TextPic : Text
    {
        public UnityEvent<string> onHrefClick = new UnityEvent<string>();
    }
}
