/*
 * Holds one package tile's UI parts and loads its icon sprite by name from the store folder
 * through WidgetUtils.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;

namespace Utils.Home.Package
{
    public class ItemPackage : MonoBehaviour
    {
        public GameObject active;
        public Image img;
        public Text tvName;
        public Button btnDetail;
        public void setIcon(string name)
        {
            img.sprite = WidgetUtils.getSpriteSticky(Constance.STORE_FOLDER, name);
        }
    }
}
