/*
 * Shows one join, leave or disband button for a single clan and sends the matching database
 * function call when it is pressed. ShowJoin or ShowLeave must run first: each stores the clan
 * snapshot and rebinds the button, and Join and Leave do nothing while that snapshot is null.
 * Responses come back through static handlers that read a status string from the first cell of the
 * first row. On success those handlers update the player's clan through ClanWindow and ask it to
 * reload and redraw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ClanJoinField : MonoBehaviour
{
   
    [SerializeField]
    private AnimatedButton button;

    [SerializeField] private UnityEngine.UI.Text buttonText;

    /// <summary>
    /// Clan the button currently acts on; ShowJoin and ShowLeave set it, and Join, Leave and
    /// JoinClanRequest read it.
    /// </summary>
    private ClanWindow.ClanSnapshot clanSnapshot;

    public void ShowJoin(ClanWindow.ClanSnapshot clanSnapshot)
    {
        this.clanSnapshot = clanSnapshot;
        
        // Clears earlier listeners so that a field reused between ShowLeave and ShowJoin never
        // fires both Join and Leave on one click.
        button.OnClick.RemoveAllListeners();
        button.OnClick.AddListener(Join);
        // The button stays visible but is disabled once the snapshot reports 50 or more members;
        // the server can still answer ERROR_ClanIsFull if the snapshot is out of date.
        button.interactable = clanSnapshot.Members < 50;
        buttonText.text = Localizator.s("join").ToUpper();
        Show();
    }

    public void ShowLeave(ClanWindow.ClanSnapshot clanSnapshot)
    {
        this.clanSnapshot = clanSnapshot;

        button.OnClick.RemoveAllListeners();
        button.OnClick.AddListener(Leave);
        button.interactable = true;
        // Owners see "disband" instead of "leave"; Leave checks the same condition to decide
        // whether to ask for confirmation first.
        buttonText.text = Localizator.s(clanSnapshot != null && clanSnapshot.OwnerId == GameCenterManager.PlayerID ? "disband" : "leave").ToUpper();
        Show();
    }
    
    private void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Join()
    {
        if (clanSnapshot == null)
        {
            return;
        }

        JoinClanRequest();
    }


    #region JoinClan

    private void JoinClanRequest()
    {
        // Returns silently, with no message to the player, when the clan has no id, the database
        // is offline or the player is not authorized.
        if (string.IsNullOrEmpty(clanSnapshot.Id) || !DataBasePing.IsOnline || !GameCenterManager.Autorized)
        {
            return;
        }

        try
        {
            StringBuilder query = new StringBuilder();

            query.Append("select * from JoinToClan('");
            // EscapeSql doubles single quotes so that each id stays inside its quoted literal in
            // the query text.
            query.Append(ClanWindow.EscapeSql(GameCenterManager.PlayerID));
            query.Append("','");
            query.Append(ClanWindow.EscapeSql(clanSnapshot.Id));
            
            query.Append("');");

            // Captures the snapshot in a local so the response is handled with the clan that was
            // requested, even if ShowJoin or ShowLeave replaces the field before the answer
            // arrives.
            var snapshot = clanSnapshot;
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(),(column, data) =>
                JoinClanHandler(column, data,snapshot)
            , false, 2f, "joinClan"));
            
            Debug.Log("join clan from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: ClanJoinField.JoinClanRequest sql fail");
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// The first cell of the first row carries the status. On DONE, the requested snapshot becomes
    /// the player's clan locally at once; GetMyClan then reloads it from the server, and
    /// ForceRefresh redraws the window if it is open. A full clan gets a popup, while the other
    /// listed errors and unknown values are only logged.
    /// </summary>
    private static void JoinClanHandler(string[] columns, List<string[]> data, ClanWindow.ClanSnapshot clanSnapshot)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            Debug.Log("ERROR: ClanJoinField.JoinClanHandler wrong anser from sql");
            return;
        }
        switch (data[0][0])
        {
            case "ERROR_NotAutorized":
            case "ERROR_UserNotExist":
            case "ERROR_UserInClan":
            case "ERROR_ClanNotExist":
                Debug.Log("ERROR: ClanJoinField.JoinClanHandler "+data[0][0]);
                break;
            case "DONE":
                Debug.Log("Join to clan was successful");
                ClanWindow.SetMyClan(clanSnapshot);
                ClanWindow.GetMyClan(ClanWindow.ForceRefresh);
                break;
            case "ERROR_ClanIsFull":
                Debug.Log("ERROR: ClanJoinField.JoinClanHandler "+data[0][0]);
                PopupWindow.Show(Localizator.s("error"),Localizator.s("clan_full"),PopupWindow.PopupType.Ok, null, null);
                break;
            default:
                Debug.Log("ERROR: ClanJoinField.JoinClanHandler wrong anser from sql");
                Debug.Log(data[0][0]);
                break;
        }
    }

    #endregion JoinClan

    public void Leave()
    {
        if (clanSnapshot == null)
        {
            return;
        }

        // Owners must confirm in a popup: its confirm action sends the request and closes the
        // popup, and cancel does nothing. Other members leave without confirmation.
        if (clanSnapshot.OwnerId == GameCenterManager.PlayerID)
        {
            
            PopupWindow.Show(Localizator.s("Warning!"),Localizator.s("disband_warning_message"),
                Localizator.s("disband"),Localizator.s("cancel"),PopupWindow.PopupType.Question,
                () =>
                {
                    LeaveClanRequest();
                    PopupWindow.HideStatic();
                }, null);
        }
        else
        {
            LeaveClanRequest();
        }
    }


    #region Leave

    private void LeaveClanRequest()
    {
        // Only the player id is sent, so the server works out which clan to leave; unlike joining,
        // no snapshot id is needed.
        if (!DataBasePing.IsOnline || !GameCenterManager.Autorized)
        {
            return;
        }

        try
        {
            StringBuilder query = new StringBuilder();

            query.Append("select * from LeaveClan('");
            query.Append(ClanWindow.EscapeSql(GameCenterManager.PlayerID));
            query.Append("');");

            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(),LeaveClanHandler, false, 2f, "leaveClan"));
            
            Debug.Log("leave clan from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: ClanJoinField.LeaveClanRequest sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// On DONE, the local clan is cleared first, then the clan is reloaded and the window switches
    /// to the clan list through ForceShow(1). GetMyClan calls its callback only when at least one
    /// row comes back, so an empty answer leaves the current view in place.
    /// </summary>
    private static void LeaveClanHandler(string[] columns, List<string[]> data)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            Debug.Log("ERROR: ClanJoinField.LeaveClanHandler wrong anser from sql");
            return;
        }
        switch (data[0][0])
        {
            case "ERROR_NotAutorized":
            case "ERROR_UserNotExist":
            case "ERROR_UserNotInClan":
            case "ERROR_ClanNotExist":
                Debug.Log("ERROR: ClanJoinField.LeaveClanHandler "+data[0][0]);
                break;
            case "DONE":
                Debug.Log("Leave clan was successful");
                ClanWindow.ResetMyClan();
                ClanWindow.GetMyClan(() => { ClanWindow.ForceShow(1); });
                break;
            default:
                Debug.Log("ERROR: ClanJoinField.LeaveClanHandler wrong anser from sql");
                Debug.Log(data[0][0]);
                break;
        }
    }

    #endregion Leave
}
