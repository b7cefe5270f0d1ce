/*
 * Shows a gold category: it sets the title and background, then one ItemGold per AppStoreProduct.
 * Views are kept by position in _dicItemStore, so a repeat call refills existing views,
 * instantiates itemsView only for new positions, and hides views beyond the list. On each view,
 * both the detail button and the buy button play the home click sound and call showBuyGold with
 * that product.
 */
using Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Utils.Home.Store.AppStore
{
    public class CategoriesGold : MonoBehaviour
    {
        public GameObject content;
        public Text categoryName;
        public Image Background;
        public Sprite backgroundC1;
        public Sprite backgroundC2;
        public ItemGold itemsView;
        public List<AppStoreProduct> data;
        public GoldListener _listener;
        private Dictionary<int, ItemGold> _dicItemStore = new Dictionary<int, ItemGold>();
        public void initItem(List<AppStoreProduct> dataSource, string Name, GoldListener listener)
        {
            data = dataSource;
            _listener = listener;
            categoryName.text = Name;
            Background.sprite = backgroundC2;


            if (data.Count > 0)
            {



                for (int j = 0; j < data.Count; j++)
                {
                    AppStoreProduct product = data[j];
                    if (_dicItemStore.TryGetValue(j, out ItemGold itemGold))
                    {
                        itemGold.gameObject.SetActive(true);
                        // catType is fixed at 4, so ItemGold uses its second background and button
                        // sprites. The quantity goes in twice: once inside the label text and once
                        // as bare digits for money formatting.
                        itemGold.setData(product.quantity + " Gold", product.price, 4, product.icon, product.quantity + "");
                        itemGold.btnDetail.onClick.RemoveAllListeners();
                        itemGold.btnDetail.onClick.AddListener(() =>
                        {
                            HomeBehaviourScript.instance.clickSound.Play();
                            _listener.showBuyGold(product);
                        });
                        // Clearing old listeners first keeps a reused view from firing a previous
                        // product's purchase as well.
                        itemGold.btnBuy.onClick.RemoveAllListeners();
                        itemGold.btnBuy.onClick.AddListener(() =>
                        {
                            HomeBehaviourScript.instance.clickSound.Play();
                            _listener.showBuyGold(product);
                        });

                        _dicItemStore[j] = itemGold;

                    }
                    else
                    {
                        ItemGold item = Instantiate(itemsView, content.transform);
                        item.transform.localScale = new Vector3(1, 1, 1);
                        item.setData(product.quantity + " Gold", product.price, 4, product.icon, product.quantity + "");
                        item.btnDetail.onClick.AddListener(() =>
                        {
                            HomeBehaviourScript.instance.clickSound.Play();
                            _listener.showBuyGold(product);
                        });
                        item.btnBuy.onClick.RemoveAllListeners();
                        item.btnBuy.onClick.AddListener(() =>
                        {
                            HomeBehaviourScript.instance.clickSound.Play();
                            _listener.showBuyGold(product);
                        });

                        _dicItemStore[j] = item;
                    }
                }
            }

            // Views at positions beyond the new list are hidden but kept for reuse by later calls.
            for (int j = data.Count; j < _dicItemStore.Count; j++)
            {
                _dicItemStore[j].gameObject.SetActive(false);
            }
        }
    }
}
