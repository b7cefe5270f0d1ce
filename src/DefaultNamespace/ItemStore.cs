/*
 * Fills one store card: it picks one of two backdrops by whether the name starts with Gold, shows
 * the formatted price, loads the icon from the store sprite folder, and chooses background and
 * button sprites from the category type.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;
using WebSocketSharp;
namespace DefaultNamespace
{
    public class ItemStore : MonoBehaviour
    {
        public Image productImage;
        public Image ButtonImage;
        public Image BackgroundImage;
        public Text tvPrice;
        public Button btnBuy;
        public Button btnDetail;
        public Image back1;
        public Image back2;
        public Sprite btnCat1;
        public Sprite btnCat2;
        public Sprite BackgroundCat1;
        public Sprite BackgroundCat2;

        public void setData(string name,int price,int catType,string icon)
        {
            if (name.StartsWith("Gold"))
            {
                back1.gameObject.SetActive(true);
                back2.gameObject.SetActive(false);
            }
            else
            {
                back1.gameObject.SetActive(false);
                back2.gameObject.SetActive(true);
            }
            // Two spaces are placed before the formatted price string.
            tvPrice.text ="  " + price.ToString().formatMoneyString();
            // An icon of "0" or an empty one keeps whatever sprite the card already had, which
            // matters when a reused card shows a different item.
            if (icon != "0" &&!icon.IsNullOrEmpty())
            {
                productImage.sprite = WidgetUtils.getSpriteSticky(Constance.STORE_FOLDER, icon);
            }
            
            // Only category type 4 gets the second sprite set; every other value, including 0,
            // uses the first.
            if (catType == 4)
            {
                BackgroundImage.sprite = BackgroundCat2;
                ButtonImage.sprite = btnCat2;
            }
            else
            {
                BackgroundImage.sprite = BackgroundCat1;
                ButtonImage.sprite = btnCat1;
            } 
        }
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
