/*
 * Builds the inventory screen. The user's chest (a user variable) and the item definitions (a room
 * variable) are joined into one category view per kind. Each view receives this object as its
 * PackageListener. showDetailProduct fills a detail panel, and its equip and repair buttons send
 * commands to the lobby room extension. initSmartFox must run first, because every other path
 * reads sfs.
 */
using System.Collections.Generic;
using Model.Items;
using Model.RESP;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;

namespace Utils.Home.Package
{
    public class PackageBehaviour : MonoBehaviour, PackageListener
    {
        [SerializeField] private GameObject content;
        [SerializeField] private CategoriesPackageItem categoryView;
        [SerializeField] private string[] kindNames = { "Hat", "Anchor", "Car" };
        [SerializeField] private GameObject detail;
        [SerializeField] private Text detailName, detailUse;
        [SerializeField] private Image detailIcon;
        [SerializeField] private Button btnEquip, btnRepair, btnClose;
        private SmartFox sfs;
        /// <summary>
        /// Category views keyed by itemDefineId; initItemData rebuilds them all, and
        /// showDetailProduct uses them to work out icons.
        /// </summary>
        private readonly Dictionary<int, CategoriesPackageItem> views = new Dictionary<int, CategoriesPackageItem>();

        void Start()
        {
            btnClose.onClick.AddListener(() => detail.SetActive(false));
        }

        public void initSmartFox(SmartFox sfs)
        {
            this.sfs = sfs;
        }

        public void initItemData()
        {
            // The chest is read from the current user, so it is null until sfs.MySelf exists, and
            // the method then exits.
            var chest = sfs.MySelf == null ? null : sfs.MySelf.GetVariable(Constance.USER_CHEST_ITEM);
            var itemVar = Constance.GetRoomVariable(sfs, Constance.ITEM_DATA);
            if (chest == null || itemVar == null) return;
            var owned = ObjUtils.objFromJson<RESP_PackageData>(chest.GetSFSObjectValue().ToJson());
            // TryGetValue leaves defined null when the JSON has no "data" key; the next check
            // returns in that case.
            ObjUtils.objFromJson<Dictionary<string, List<ItemS>>>(itemVar.GetSFSObjectValue().ToJson())
                .TryGetValue("data", out var defined);
            if (owned == null || owned.data == null || defined == null) return;
            // SortedDictionary keeps kinds in ascending itemDefineId order, so category views are
            // created under content in that order.
            var kinds = new SortedDictionary<int, List<ItemS>>();
            foreach (var p in owned.data)
            {
                var def = defined.Find(i => i.id == p.itemId);
                // Owned items whose itemId matches no definition are dropped without notice.
                if (def == null) continue;
                if (!kinds.TryGetValue(p.itemDefineId, out var list))
                {
                    kinds[p.itemDefineId] = list = new List<ItemS>();
                }
                // Each owned entry gets its own ItemS. Two owned copies of one definition
                // therefore appear as two entries, each with its own PackageItem.
                list.Add(new ItemS { id = def.id, name = def.name, icon = def.icon, PackageItem = p });
            }
            // Old views are destroyed only after parsing succeeds, so an early return leaves the
            // previous list on screen.
            foreach (var v in views.Values)
            {
                Destroy(v.gameObject);
            }
            views.Clear();
            foreach (var kind in kinds)
            {
                var view = Instantiate(categoryView, content.transform);
                view.gameObject.SetActive(true);
                view.transform.localScale = new Vector3(1, 1, 1);
                // With the default names, kind 1 gives "Hat" and kind 3 gives "Car"; kind 0 or
                // kind 4 gives an empty name.
                view.categoryName.text = kind.Key > 0 && kind.Key <= kindNames.Length ? kindNames[kind.Key - 1] : "";
                view.initItem(kind.Value, this);
                views[kind.Key] = view;
            }
        }

        /// <summary>
        /// The uses label is remaining/max; for example, maxUse 10 and usedCount 3 give "7/10".
        /// </summary>
        public void showDetailProduct(ItemS itemA)
        {
            var p = itemA.PackageItem;
            detailName.text = itemA.name;
            detailUse.text = (p.maxUse - p.usedCount) + "/" + p.maxUse;
            // The icon is cleared when the item's icon is empty or "0", or when its kind has no
            // view, because calculateIcon comes from that kind's view.
            detailIcon.sprite = !string.IsNullOrEmpty(itemA.icon) && itemA.icon != "0" && views.TryGetValue(p.itemDefineId, out var view)
                ? WidgetUtils.getSpriteSticky(Constance.STORE_FOLDER, view.calculateIcon(itemA)) : null;
            // Equip is enabled only when state is 0, and repair only when at least one use has
            // been spent.
            btnEquip.interactable = p.state == 0;
            btnRepair.interactable = p.usedCount > 0;
            // Listeners are replaced on every call, so a click acts on the item now shown and not
            // on one shown earlier.
            btnEquip.onClick.RemoveAllListeners();
            btnEquip.onClick.AddListener(() => send(Constance.CMD_EQUIP_CHEST_ITEM, p.itemId));
            btnRepair.onClick.RemoveAllListeners();
            btnRepair.onClick.AddListener(() => send(Constance.CMD_REPAIR_CHEST_ITEM, p.itemId));
            detail.SetActive(true);
        }

        /// <summary>
        /// Closes the panel first, then sends cmd with the itemId to the lobby room extension.
        /// </summary>
        private void send(string cmd, int itemId)
        {
            detail.SetActive(false);
            ISFSObject data = new SFSObject();
            data.PutInt("itemId", itemId);
            sfs.Send(new ExtensionRequest(cmd, data, sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        }
    }
}
