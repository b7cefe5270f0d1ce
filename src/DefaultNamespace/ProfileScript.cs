/*
 * Drives the home screen's profile header and detail popup from the signed-in SmartFox user.
 * setProfile must run first, because it stores the SmartFox connection that initStatistic,
 * getUserWallet and the logout button all read. It then fills name, flag, avatar and the guest
 * link button before pulling statistics and coin balance from user variables. Those variables
 * arrive as SFS objects, are turned into JSON and deserialized through ObjUtils into model
 * classes. Start wires the buttons: profile buttons open the popup, coin buttons switch to
 * navigation tab 1, and logout returns to the authentication scene.
 */
using System;
using Model;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using WebSocketSharp;

namespace DefaultNamespace
{
    public class ProfileScript : MonoBehaviour
    {
        [SerializeField] private Button btnAvatar;
        [SerializeField] private Button btn1;
        [SerializeField] private Button btn2;
        [SerializeField] private GameObject Root;
        [SerializeField] private GameObject DetailProfile;

        [SerializeField] private Image imgAvatar;
        [SerializeField] private Image detailAvatar;
        [SerializeField] private Image imgNation;
        [SerializeField] private Text tvName;
        [SerializeField] private Text tvPoints;
        [SerializeField] private Text tvHPoint;
        [SerializeField] private Text tvGamesPlayed;
        [SerializeField] private Text tvGamesWon;
        [SerializeField] private Text tvHCoints;
        [SerializeField] private Text tvDCoint;
        [SerializeField] private Text tvWinPercent;
        [SerializeField] private Animator profileDialog;

        [SerializeField] private Button btnProfile;
        [SerializeField] private Button btnProfileAll;
        [SerializeField] private Button btnCoint;
        [SerializeField] private Button btnAddCoin;
        [SerializeField] private Button btnFacebookConnect;
        [SerializeField] private Button btnCoint2nd;
        [SerializeField] private Button btnClose;
        [SerializeField] private Button btnLogout;
        /// <summary>
        /// True while the popup is hidden; keeps the hide animation from replaying.
        /// </summary>
        private bool isDisablePopup = true;
        /// <summary>
        /// Assigned only in setProfile and null until then.
        /// </summary>
        private SmartFox _sfs;

        // Start is called before the first frame update
        void Start()
        {
            btnProfile.onClick.AddListener(() => { showDetailProfile(true); });
            btnProfileAll.onClick.AddListener(() => { showDetailProfile(true); });
            btnClose.onClick.AddListener(() => { showDetailProfile(false); });
            btnCoint2nd.onClick.AddListener(() =>
            {
                StartCoroutine(NavigateBehaviourScript.instance.select(1));
                // The second coin button also closes the popup after switching tab.
                showDetailProfile(false);
            });
            btnAddCoin.onClick.AddListener(() => { StartCoroutine(NavigateBehaviourScript.instance.select(1)); });
            btnCoint.onClick.AddListener(() => { StartCoroutine(NavigateBehaviourScript.instance.select(1)); });
            btnLogout.onClick.AddListener(() =>
            {
                // Logout hides the banner, wipes every PlayerPrefs key, tells the server, then
                // loads the authentication scene.
                GoogleMobileAdsScript.instance.showBanner(false);
                PlayerPrefs.DeleteAll();
                _sfs.Send(new LogoutRequest());
                Constance.LoadSceneAsyn("Authent Scene");
            });
        }

        public void showDetailProfile(bool isShow)
        {
            // Showing always replays the show animation; hiding plays only when the popup was
            // shown, so closing an already closed popup does nothing.
            if (isShow == true)
            {
                isDisablePopup = false;
                profileDialog.Play(Constance.SHOW_PROFILE);
            }
            else if (isDisablePopup == false)
            {
                isDisablePopup = true;
                profileDialog.Play(Constance.HIDE_PROFILE);
            }
        }

        public void initStatistic()
        {
            var  userStatisticVar = _sfs.MySelf.GetVariable(Constance.VAR_USER_GAME_STATISTIC);
            // Without a statistic variable on the user, the texts keep their previous values.
            if (userStatisticVar == null) return;
            var jsonData = ((ISFSObject) userStatisticVar.Value).ToJson();
            if (!jsonData.IsNullOrEmpty())
            {
                var userStatistic = ObjUtils.objFromJson<UserStatistic>(jsonData);
                // Points are written to both the header and the detail texts.
                tvPoints.text = userStatistic.point.ToString().formatMoneyString() ?? "";
                tvHPoint.text = userStatistic.point.ToString().formatMoneyString() ?? "";
                tvGamesWon.text = userStatistic.gameWon.ToString().formatMoneyString() ?? "";
                tvGamesPlayed.text = userStatistic.gamePlayed.ToString().formatMoneyString() ?? "";
                String percent = "0";
                // Win percent is rounded up to two decimals: 1 win in 3 games gives 1/3*10000 =
                // 3333.33, ceiling 3334, divided by 100 = 33.34, shown as 33.34%. With no games or
                // no wins the text is 0%.
                if (userStatistic.gamePlayed > 0 && userStatistic.gameWon > 0)
                {
                    double number = System.Math.Ceiling((Double) userStatistic.gameWon / userStatistic.gamePlayed * 100 * 100) / 100;
                    percent = string.Format("{0:0.00}", number);
                }
                tvWinPercent.text = percent + "%";
            }
            else
            {
                Debug.Log("Statistic Empty");
            }
        }

        public void setProfile(string avatar, UserProfile getProfile, SmartFox sfs)
        {
            try
            {
                _sfs = sfs;
                // A Guest# nickname with no avatar URL is treated as an unlinked guest and offered
                // the link button; otherwise any avatar URL is loaded into both the header and
                // detail images.
                if (getProfile.Nickname.StartsWith("Guest#") && getProfile.AvatarUrl.IsNullOrEmpty())
                {
                    btnFacebookConnect.gameObject.SetActive(true);
                    btnFacebookConnect.onClick.AddListener(() =>
                    {
                        Constance.LoadSceneAsyn("Linking User");
                    });
                }
                else
                {
                    btnFacebookConnect.gameObject.SetActive(false);
                    if (!getProfile.AvatarUrl.IsNullOrEmpty())
                    {
                        StartCoroutine(WidgetUtils.LoadMultipleImageUrl(imgAvatar, detailAvatar, getProfile.AvatarUrl));
                    }
                }

                if (!string.IsNullOrEmpty(getProfile.countryCode))
                    imgNation.sprite =
                        WidgetUtils.getSpriteSticky(Constance.NATIONAL_FOLDER, getProfile.countryCode);
                tvName.text = getProfile.Nickname;
                initStatistic();
                getUserWallet();
            }
            catch (Exception e)
            {
                // An exception anywhere above, including inside initStatistic or getUserWallet, is
                // logged and the later steps are skipped.
                Debug.LogError(e);
            }
        }

        public void getUserWallet()
        {
            var me = _sfs.MySelf;
            if (me == null) return;
            var userWallet = me.GetVariable(Constance.USER_WALLET);
            if (userWallet == null) return;
            var objWallet = userWallet.GetSFSObjectValue().ToJson();
            var wallet = ObjUtils.objFromJson<UserWallet>(objWallet);
            if (wallet == null) return;
            // Only entries of type 1 are shown; if several exist, the last one's value stays.
            foreach (var item in wallet.data)
            {
                if (item.type == 1)
                {
                    // Balances of 1,000,000 or more go through NumberUtils.GetreduceTheNumber and
                    // smaller ones use the money format, so 999999 is formatted while 1000000 is
                    // reduced.
                    if (item.value > 999999)
                    {
                        tvHCoints.text = NumberUtils.GetreduceTheNumber(item.value) ?? "";
                        tvDCoint.text = NumberUtils.GetreduceTheNumber(item.value) ?? "";
                    }
                    else
                    {
                        tvHCoints.text = item.value.ToString().formatMoneyString() ?? "";
                        tvDCoint.text = item.value.ToString().formatMoneyString() ?? "";
                    }
                }
            }
        }


        void Update()
        {
        }
    }
}
