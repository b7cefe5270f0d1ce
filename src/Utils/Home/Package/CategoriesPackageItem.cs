/*
 * Fills a grid with one ItemPackage view per ItemS and reuses the views built by earlier calls.
 * _dicItem maps each list position to its view. initItem updates an existing view in place,
 * instantiates the package prefab for a position not seen before, and deactivates views beyond the
 * new list's length. Each view gets its name, active marker, icon and detail click from the item,
 * and calculateIcon picks the icon variant from how much of the package has been used.
 */
using Model.Items;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utils.Common;
using System.Collections.Generic;

namespace Utils.Home.Package
{
    public class CategoriesPackageItem : MonoBehaviour
    {
        public GameObject content;
        public Text categoryName;
        public ItemPackage package;
        public PackageListener Listener;
        /// <summary>
        /// Keys are filled as 0, 1, 2 and so on without gaps, which the deactivation loop relies on
        /// when it indexes by Count.
        /// </summary>
        private Dictionary<int, ItemPackage> _dicItem = new Dictionary<int, ItemPackage>();
        private List<ItemS> items = new List<ItemS>();
        public Image btn;
        public Sprite img1, img2;
        public GridLayoutGroup _gridLayoutGroup;

        public void initItem(List<ItemS> catPItems, PackageListener _listener)
        {
            this.Listener = _listener;
            // A copy is stored, so later changes to the caller's list do not affect items.
            items = new List<ItemS>(catPItems);
            if (catPItems.Count > 0)
            {
                for (int j = 0; j < items.Count; j++)
                {
                    ItemS itemA = items[j];
                    if (_dicItem.TryGetValue(j, out ItemPackage itemPackage))
                    {
                        itemPackage.gameObject.SetActive(true);
                        // The view is kept at zero scale while its fields are filled and set back
                        // to full scale at the end.
                        itemPackage.transform.localScale = new Vector3(0, 0, 0);
                        itemPackage.tvName.text = itemA.name;
                        if (itemA.PackageItem.state > 0)
                        {
                            itemPackage.active.SetActive(true);
                        }
                        else
                        {
                            itemPackage.active.SetActive(false);
                        }

                        if (!string.IsNullOrEmpty(itemA.icon) && itemA.icon != "0")
                        {
                            itemPackage.setIcon(calculateIcon(itemA));
                        }
                        // Old listeners are removed so that a reused button calls only the current
                        // item. itemA is a local of each iteration, so each lambda captures its
                        // own item.
                        itemPackage.btnDetail.onClick.RemoveAllListeners();
                        itemPackage.btnDetail.onClick.AddListener(() =>
                        {
                            _listener.showDetailProduct(itemA);
                        });
                        itemPackage.transform.localScale = new Vector3(1, 1, 1);
                        _dicItem[j] = itemPackage;
                    }
                    else
                    {
                        ItemPackage item = Instantiate(package, content.transform);
                        item.transform.localScale = new Vector3(0, 0, 0);
                        item.tvName.text = itemA.name;
                        if (itemA.PackageItem.state > 0)
                        {
                            item.active.SetActive(true);
                        }
                        else
                        {
                            item.active.SetActive(false);
                        }

                        if (!string.IsNullOrEmpty(itemA.icon) && itemA.icon != "0")
                        {
                            item.setIcon(calculateIcon(itemA));
                        }
                        item.btnDetail.onClick.AddListener(() =>
                        {
                            _listener.showDetailProduct(itemA);
                        });
                        item.transform.localScale = new Vector3(1, 1, 1);
                        _dicItem[j] = item;
                    }
                }

                // The vertical layout is recalculated once, after all views have been filled.
                _gridLayoutGroup.SetLayoutVertical();

            }

            // For an empty list this loop starts at 0 and hides every view that already exists.
            for (int j = items.Count; j < _dicItem.Count; j++)
            {
                _dicItem[j].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// For example, 45 of 100 uses gives 45, so the name has ".png" removed and "_medium"
        /// added; 70 gives "_old"; anything below 30 returns the original icon unchanged.
        /// </summary>
        public string calculateIcon(ItemS itemA)
        {
            string icon = itemA.icon.Replace(".png", "");
            // The cast to double avoids integer division: 1 of 3 uses gives 33 instead of 0.
            int num = (int)(((double)itemA.PackageItem.usedCount / itemA.PackageItem.maxUse) * 100);
            if (num >= 30 && num < 60)
            {
                icon += "_medium";
            }
            else if (num >= 60)
            {
                icon += "_old";
            }
            else
            {
                icon = itemA.icon;
            }
            return icon;
        }
    }
}
