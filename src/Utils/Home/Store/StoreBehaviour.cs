/*
 * Drives the shop. initItemData builds category views from store data, item definitions and app
 * store products held in room variables. Detail panels lead either to a server-side item buy or to
 * a platform purchase of gold, whose result is then sent for verification. Both server requests
 * show Loading. The EXTENSION_RESPONSE listener added in initSmartFox hides it and passes a
 * not-enough-wallet code to home. initSmartFox must run before anything else.
 */
using System.Collections.Generic;
using DefaultNamespace;
using IAP;
using Model;
using Model.Items;
using Model.Store;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;
using Utils.Home.Store.AppStore;

namespace Utils.Home.Store
{
    public class StoreBehaviour : MonoBehaviour, StoreListener, GoldListener, IAPListeners
    {
        /// <summary>
        /// Shown while a buy or a payment verification is pending; onExtensionResponse hides it
        /// when either reply arrives.
        /// </summary>
        public GameObject Loading;
        [SerializeField] private GameObject content;
        [SerializeField] private CategoriesItem categoryView;
        [SerializeField] private CategoriesGold categoriesGold;
        [SerializeField] private GameObject detail;
        [SerializeField] private Text detailName, detailPrice;
        [SerializeField] private Image detailIcon;
        [SerializeField] private Button btnDetailBuy, btnDetailClose;
        /// <summary>
        /// Sent as the first argument of REQ_VerifyPayment on every verification.
        /// </summary>
        [SerializeField] private int verifyType = 1;
        private SmartFox sfs;
        private HomeBehaviourScript home;
        private StoreData storeData;
        /// <summary>
        /// Category views keyed by category id; they are reused across initItemData calls, so a
        /// refresh updates existing views instead of adding new ones.
        /// </summary>
        private readonly Dictionary<int, CategoriesItem> views = new Dictionary<int, CategoriesItem>();

        void Start()
        {
            btnDetailClose.onClick.AddListener(() => detail.SetActive(false));
        }

        public void initSmartFox(SmartFox sfs, HomeBehaviourScript home)
        {
            this.sfs = sfs;
            this.home = home;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        }

        public void initItemData()
        {
            // Each room variable is optional: a missing catalogue skips the item categories, and
            // missing products skip the gold row.
            var json = varJson(Constance.STORE_DATA);
            storeData = json == null ? null : ObjUtils.objFromJson<StoreData>(json);
            var items = dataList<ItemS>(Constance.ITEM_DATA);
            if (storeData != null && storeData.storeCategories != null && storeData.storeItems != null)
            {
                // The sort works on a copy, so storeData keeps its own order; categories appear by
                // ascending index.
                var cats = new List<StoreCategories>(storeData.storeCategories);
                cats.Sort((a, b) => a.index.CompareTo(b.index));
                for (int i = 0; i < cats.Count; i++)
                {
                    // Only ids present in the data are created or updated; views for other ids
                    // stay as they were.
                    if (!views.TryGetValue(cats[i].id, out var view))
                    {
                        view = Instantiate(categoryView, content.transform);
                        view.gameObject.SetActive(true);
                        view.transform.localScale = new Vector3(1, 1, 1);
                        views[cats[i].id] = view;
                    }
                    view.categoryName.text = cats[i].categoryName;
                    // Rows alternate by position: even ones get backgroundC1 and 1, odd ones get
                    // backgroundC2 and 4, so the third category (i = 2) uses backgroundC1 with 1.
                    view.Background.sprite = i % 2 == 0 ? view.backgroundC1 : view.backgroundC2;
                    view.initItem(storeData.storeCategoryItems, cats[i], storeData.storeItems, items, this, i % 2 == 0 ? 1 : 4);
                }
            }
            var golds = dataList<AppStoreProduct>(Constance.APPSTORE_PRODUCT);
            if (golds != null)
            {
                categoriesGold.initItem(golds, "Gold", this);
            }
        }

        private string varJson(string name)
        {
            var v = Constance.GetRoomVariable(sfs, name);
            return v == null ? null : v.GetSFSObjectValue().ToJson();
        }

        /// <summary>
        /// Reads the "data" array of a room variable; gives null when the variable or the key is
        /// missing.
        /// </summary>
        private List<T> dataList<T>(string name)
        {
            var json = varJson(name);
            if (json == null) return null;
            ObjUtils.objFromJson<Dictionary<string, List<T>>>(json).TryGetValue("data", out var list);
            return list;
        }

        /// <summary>
        /// Links an item definition to its store entry through itemsId; gives null when no
        /// catalogue is loaded or no entry matches.
        /// </summary>
        private StoreItems storeItemOf(ItemS item)
        {
            return storeData?.storeItems?.Find(s => s.itemsId == item.id);
        }

        /// <summary>
        /// One panel serves both items and gold. The buy listeners are replaced on each call, so
        /// only the item shown last is bought, and the panel closes before buy runs.
        /// </summary>
        private void showDetail(string name, string price, string icon, UnityEngine.Events.UnityAction buy)
        {
            detailName.text = name;
            detailPrice.text = price;
            detailIcon.sprite = !string.IsNullOrEmpty(icon) && icon != "0" ? WidgetUtils.getSpriteSticky(Constance.STORE_FOLDER, icon) : null;
            btnDetailBuy.onClick.RemoveAllListeners();
            btnDetailBuy.onClick.AddListener(() =>
            {
                detail.SetActive(false);
                buy();
            });
            detail.SetActive(true);
        }

        public void showDetailItem(ItemS itemA)
        {
            var s = storeItemOf(itemA);
            // Only the first price entry is shown, formatted by formatMoneyString; an entry with
            // no prices gets an empty label.
            var price = s != null && s.storeItemPrices != null && s.storeItemPrices.Count > 0
                ? Constance.formatMoneyString(s.storeItemPrices[0].value.ToString()) : "";
            showDetail(itemA.name, price, itemA.icon, () => showBuyItem(itemA));
        }

        /// <summary>
        /// Sends the whole store entry as the buy request to the lobby room; an item with no store
        /// entry is ignored, and Loading is not shown for it.
        /// </summary>
        public void showBuyItem(ItemS itemA)
        {
            var s = storeItemOf(itemA);
            if (s == null) return;
            Loading.SetActive(true);
            sfs.Send(new ExtensionRequest(Constance.CMD_BUY_ITEM, ObjUtils.getSFSObjFromObject(s),
                sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        }

        public void showDetailGold(AppStoreProduct gold)
        {
            // The title is the formatted quantity followed by " Gold"; the price uses plain
            // double-to-string conversion with no money formatting.
            showDetail(Constance.formatMoneyString(gold.quantity.ToString()) + " Gold", gold.price + "", gold.icon,
                () => showBuyGold(gold));
        }

        public void showBuyGold(AppStoreProduct gold)
        {
            // purchaseSuccess and purchaseFalse are the callbacks for buying productId.
            Billing.Purchase(gold.productId, purchaseSuccess, purchaseFalse);
        }

        /// <summary>
        /// Sends the purchase data and product id for verification under verifyType; Loading stays
        /// on until the VERIFY_PAYMENT_ITEM reply hides it.
        /// </summary>
        public void purchaseSuccess(string objToJson, string productID)
        {
            Loading.SetActive(true);
            var req = new REQ_VerifyPayment(verifyType, objToJson, "", productID);
            sfs.Send(new ExtensionRequest(Constance.VERIFY_PAYMENT_ITEM, ObjUtils.getSFSObjFromObject(req),
                sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        }

        public void purchaseFalse(string message)
        {
            ToastPlugin.ToastHelper.ShowToast(message, false);
        }

        public void onError(string errorMessage)
        {
            ToastPlugin.ToastHelper.ShowToast(errorMessage, false);
        }

        private void onExtensionResponse(BaseEvent evt)
        {
            var cmd = (string)evt.Params["cmd"];
            // !this is true once the component has been destroyed, so the listener that stays
            // attached to sfs returns before it touches any destroyed UI.
            if (!this || (cmd != Constance.CMD_BUY_ITEM && cmd != Constance.VERIFY_PAYMENT_ITEM)) return;
            Loading.SetActive(false);
            var res = ObjUtils.objFromJson<RQCODE>(((ISFSObject)evt.Params["params"]).ToJson());
            // Only the wallet-not-enough code gets a reaction, through home; any other reply just
            // hides Loading.
            if (res != null && res.code == Constance.CODE_WALLET_VALUE_NOT_ENOUGH)
            {
                home.showEnoughtCount();
            }
        }
    }
}
