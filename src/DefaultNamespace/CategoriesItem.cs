/*
 * Builds one store category's list of product cards by filtering data in three stages: category
 * links whose categoryId matches the category, then store entries linked by storeItemId, then item
 * records matched by itemsId. initItem can be called repeatedly. Each call clears the three
 * working lists and reuses cards cached by position in _dicItemStore. It clones the item prefab
 * only when the cache has no card for an index. Cards past the new item count are hidden rather
 * than destroyed, so the cache only grows, and each card's buttons play the home click sound and
 * pass its item to the listener.
 */
using System.Collections.Generic;
using Model;
using Model.Items;
using Model.Store;
using UnityEngine;
using UnityEngine.UI;
using Utils.Home.Store;
namespace DefaultNamespace
{
        public class CategoriesItem : MonoBehaviour
        {
        public GameObject content;
        public Text categoryName;
        /// <summary>
        /// Card prefab, cloned under content when the cache holds no card for an index.
        /// </summary>
        public ItemStore item;
        public Image Background;
        public Sprite backgroundC1;
        public Sprite backgroundC2;
        private  List<StoreCategoryItem> StoreItemInCat = new List<StoreCategoryItem>();
        private  List<StoreItems>  storeItems = new List<Model.Store.StoreItems>();
        private  List<ItemS> items = new List<ItemS>();
        public StoreCategories cat;
        /// <summary>
        /// Cards keyed by list position 0..n-1; keys stay contiguous because entries are added in
        /// index order, which the hiding loop at the end relies on.
        /// </summary>
        private Dictionary<int, ItemStore> _dicItemStore = new ();
        public StoreListener listener;
        /// <summary>
        /// Category type handed to each card's setData to choose its sprite set.
        /// </summary>
        private int catType;
        void Start()
        {
          
        }

        // Update is called once per frame
        void Update()
        {
        
        }
        public void initItem(List<StoreCategoryItem> storeCategoryItems, StoreCategories categoryEnt,
            List<StoreItems> storeItems, List<ItemS> itemsList, StoreListener _listener,int cattype)
        {
            catType = cattype;
            listener = _listener;
            cat = categoryEnt;
            // Filtering restarts from scratch on each call so entries from a previously shown
            // category do not accumulate.
            if (StoreItemInCat != null && StoreItemInCat.Count > 0)
            {
                StoreItemInCat.Clear();
            }
         
                if (storeCategoryItems != null && storeCategoryItems.Count > 0)
                {
                    foreach (var storeCategoryItem in storeCategoryItems)
                    {
                        if (storeCategoryItem.categoryId == categoryEnt.id)
                        {
                            StoreItemInCat.Add(storeCategoryItem);
                        }
                    }
                }
                // Here this.storeItems is the field; inside the loops below the bare storeItems is
                // the parameter holding every store entry.
                if (this.storeItems.Count > 0)
                {
                    this.storeItems.Clear();
                }
                if (StoreItemInCat != null && StoreItemInCat.Count > 0)
                {
                    foreach (var storeItemInCat in StoreItemInCat)
                    {
                        // A link matching several store entries adds each of them, and the
                        // resulting order follows the links rather than the full store list.
                        foreach (var storeItem in storeItems)
                        {
                            if (storeItemInCat.storeItemId == storeItem.id)
                            {
                                this.storeItems.Add(storeItem);
                            }
                        }
                    }
                }

                if (items.Count > 0)
                {
                    items.Clear();
                }

                if (itemsList != null && itemsList.Count > 0)
                {
                    // An item matched by two store entries is added twice and so gets two cards.
                    foreach (var itemS in this.storeItems)
                    {
                        foreach (var itemSItem in itemsList)
                        {
                            if (itemS.itemsId == itemSItem.id)
                            {
                                items.Add(itemSItem);
                            }
                        }
                    }
                }

                if (items.Count > 0)
                {
                   
                    for (var i=0;i< items.Count;i++)
                    {
                        var itemA = items[i];

                        // Reuse path: the cached card is reactivated and its listeners rebound,
                        // with the old ones removed first so a click does not also fire handlers
                        // bound to the item it showed before.
                        if (_dicItemStore.TryGetValue(i, out var io))
                        {
                            io.gameObject.SetActive(true);
                            foreach (var itemS in this.storeItems)
                            {
                                // If several store entries reference the item, setData runs for
                                // each and the first price of the last match is what stays on the
                                // card.
                                if (itemA.id == itemS.itemsId)
                                {
                                    io.setData(itemA.name, itemS.storeItemPrices[0].value, catType,itemA.icon);
                                }
                            }

                            io.btnDetail.onClick.RemoveAllListeners();
                            // itemA is declared inside the loop, so each closure captures its own
                            // item rather than the last one.
                            io.btnDetail.onClick.AddListener(() =>
                            {
                                HomeBehaviourScript.instance.clickSound.Play();
                                listener.showDetailItem(itemA); 
                            } );
                            io.btnBuy.onClick.RemoveAllListeners(); 
                            io.btnBuy.onClick.AddListener(() =>
                            {
                                HomeBehaviourScript.instance.clickSound.Play();
                                listener.showBuyItem(itemA); 
                            } );
                            _dicItemStore[i] =io;
                        }
                        else
                        {
                            // New cards are parented to content and given a scale of 1 explicitly.
                            var it = Instantiate(item, content.transform);
                            it.transform.localScale = new Vector3(1, 1, 1);
                            foreach (var itemS in this.storeItems)
                            {
                                if (itemA.id == itemS.itemsId)
                                {
                                    it.setData(itemA.name, itemS.storeItemPrices[0].value, catType,itemA.icon);
                                }
                            }

                            it.btnDetail.onClick.AddListener(() =>
                            {
                                HomeBehaviourScript.instance.clickSound.Play();
                                listener.showDetailItem(itemA); 
                            } );
                            it.btnBuy.onClick.RemoveAllListeners(); 
                            it.btnBuy.onClick.AddListener(() =>
                            {
                                HomeBehaviourScript.instance.clickSound.Play();
                                listener.showBuyItem(itemA); 
                            } );
                            _dicItemStore[i] = it;
                        }
                    }
                }

                // Example: with 5 cached cards and 3 items, indices 3 and 4 are hidden; with no
                // items at all, every cached card is hidden.
                for (var i = items.Count; i < _dicItemStore.Count; i++)
                {
                    _dicItemStore[i].gameObject.SetActive(false);
                }
        }
    }
}
