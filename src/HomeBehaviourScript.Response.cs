/*
 * Handles the home screen's extension responses: a result code other than CODE_OK opens the
 * response dialog, and otherwise the command selects the invite dialog, the matching panel's
 * ten-second wait or the match preparation data. An invite is answered once through answerInvite,
 * which isProcess guards, by sending CMD_INVITEE_RESULT with the stored invite and its joinRoom
 * choice to the lobby room.
 */
using Model;
using Model.RESP;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Utils.Common;

public partial class HomeBehaviourScript
{
    void onExtensionResponse(BaseEvent evt)
    {
        // listeners outlive the scene until the next reInit
        if (!this)
            return;
        string cmd = (string)evt.Params["cmd"];
        string json = ((ISFSObject)evt.Params["params"]).ToJson();
        // A null result falls through to the command checks as if it were OK.
        RQCODE result = ObjUtils.objFromJson<RQCODE>(json);
        if (result != null && result.code != Constance.CODE_OK)
        {
            showRespond(result);
        }
        else if (cmd == Constance.CMD_INVITE_MATCH)
        {
            showInvite(ObjUtils.objFromJson<RESP_InviteMatchData>(json));
        }
        else if (cmd == Constance.CMD_GOLDMINER_START_SEARCH)
        {
            matching.setWaiting10s();
        }
        else if (cmd == Constance.CMD_MATCH_PREPARE)
        {
            // The opponent is the first user of the last joined room who is not this client.
            User other = sfs.LastJoinedRoom.UserList.Find(user => !user.IsItMe);
            matching.setDataPrepare(Constance.GetUserProfiles(sfs.MySelf), Constance.GetUserProfiles(other),
                getStatistic(sfs.MySelf), getStatistic(other));
        }
    }

    UserStatistic getStatistic(User user)
    {
        UserVariable statistic = user.GetVariable(Constance.VAR_USER_GAME_STATISTIC);
        // A user without the statistic variable gets an empty UserStatistic.
        return statistic == null ? new UserStatistic() : ObjUtils.objFromJson<UserStatistic>(statistic.GetSFSObjectValue().ToJson());
    }

    void showRespond(RQCODE result)
    {
        // same dialog as showEnoughtCount, with the code's message
        showEnoughtCount();
        respondObject.SetActive(true);
        // Two codes get fixed text, a wallet shortfall keeps the dialog's current text, and any
        // other code shows the server message, or the unknown text when it is empty.
        if (result.code == Constance.GAME_ROOM_NOT_FOUND)
            contentRespond.text = Constance.MES_GAME_ROOM_NOT_FOUND;
        else if (result.code == Constance.SYSTEM_UNKNOW)
            contentRespond.text = Constance.MES_SYSTEM_UNKNOW;
        else if (result.code != Constance.CODE_WALLET_VALUE_NOT_ENOUGH)
            contentRespond.text = string.IsNullOrEmpty(result.message) ? Constance.MES_SYSTEM_UNKNOW : result.message;
    }

    void showInvite(RESP_InviteMatchData data)
    {
        inviteTemp = data;
        // The stored invite starts undecided until a button sets joinRoom.
        inviteTemp.joinRoom = false;
        textContent.text = data.roomMasterName + " invites you to a match!";
        timeOutInvite = 10;
        isProcess = true;
        // Old listeners are removed so each button answers only the current invite.
        btnAccept.onClick.RemoveAllListeners();
        btnAccept.onClick.AddListener(() => answerInvite(true));
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() => answerInvite(false));
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => answerInvite(false));
        inviteMatch.SetActive(true);
        inviteMatchAnim.Play(Constance.SHOW_DIALOG);
    }

    void answerInvite(bool joinRoom)
    {
        // Only the first answer after showInvite is sent; later clicks return here.
        if (!isProcess)
            return;
        isProcess = false;
        timeOutInvite = 10;
        inviteTemp.joinRoom = joinRoom;
        sfs.Send(new ExtensionRequest(Constance.CMD_INVITEE_RESULT, ObjUtils.getSFSObjFromObject(inviteTemp), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        inviteMatchAnim.Play(Constance.HIDE_DIALOG);
    }
}
