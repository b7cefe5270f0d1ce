/*
 * Displays one gold product: its price text, icon, formatted quantity, and the background and
 * button sprites chosen by category type.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;
using WebSocketSharp;

namespace Utils.Home.Store.AppStore
{
    public class ItemGold : MonoBehaviour
    {
        public Image productImage;
        public Image ButtonImage, BackgroundImage;
        public Text tvPrice;
        public Text quantity;
        public Button btnBuy;
        public Button btnDetail;
        public Sprite btnCat1, btnCat2, BackgroundCat1, BackgroundCat2;

        public void setData(string name, double price, int catType, string icon, string quantity)
        {
            // The price is converted with the default double formatting, which follows the current
            // culture's decimal separator.
            tvPrice.text = price + "";
            // An icon of "0" or an empty icon leaves the current sprite in place.
            if (icon != "0" && (!icon.IsNullOrEmpty()))
            {
                productImage.sprite = WidgetUtils.getSpriteSticky(Constance.STORE_FOLDER, icon);
            }

            this.quantity.text = Constance.formatMoneyString(quantity);
            // Only catType 4 selects the Cat2 sprites; any other value gets Cat1.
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
        // Use this for initialization
        void Start()
        {

        }
        // Update is called once per frame
        void Update()
        {

        }
    }
}
