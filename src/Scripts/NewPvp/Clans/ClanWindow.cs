/*
 * Runs the clan screen. Depending on the player's level and membership, it shows a lock message, a
 * searchable list of top clans, or the member list of the player's own clan or another clan, with
 * buttons to join, leave, disband, create or kick. Data comes from database functions called
 * through DataBaseManager; each response reaches a static handler that parses rows into snapshots,
 * stores them in static caches and redraws the open window through the static instance. Every view
 * change goes through Show(int), which hides all rows and elements, updates the tabs and renders
 * from the caches, so a view first draws cached data and is redrawn when fresh data arrives. The
 * caches and the static myClan are also updated by ClanJoinField after joining or leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

public class ClanWindow : AbstractScreen
{
    /// <summary>
    /// Minimum player level for anything other than the lock message; the value is also inserted
    /// into the lock text.
    /// </summary>
    private const int levelRequest = 5;
    
    /// <summary>
    /// The values match the ints passed to Show(int) and ForceShow; for example, ForceShow(1) opens
    /// the clan list.
    /// </summary>
    private enum ClanWindowType
    {
        Lock = 0,
        ClansList = 1,
        MembersList = 2,
        OtherMembersList = 3
    }
    
    [SerializeField] private AnimatedButton clansTab;
    [SerializeField] private AnimatedButton membersTab;
    [SerializeField] private AnimatedButton createTab;
    [SerializeField] private Text message;
    
    [SerializeField] private GameObject connectiongDots;
    
    [SerializeField] private ClanJoinField clanJoinField;
    [SerializeField] private ClanSearchField searchField;
    [SerializeField] private ClanNameField clanNameField;

    [SerializeField] private Color defaultFieldColor;
    [SerializeField] private Color selectedFieldColor;

    [SerializeField] private Transform selectBorder;
    [SerializeField] private Transform rowsParent;
    
    private ClanWindowType currentType;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static handlers, ForceRefresh and ForceShow skip
    /// redrawing while it is null.
    /// </summary>
    private static ClanWindow instance;

    /// <summary>
    /// кэш клана игрока
    /// </summary>
    private static ClanSnapshot myClan;
    /// <summary>
    /// Clan picked from the list whose members are being viewed; null means the player's own clan
    /// is shown.
    /// </summary>
    private static ClanSnapshot selectedClan;
    /// <summary>
    /// Clan whose members are on screen. It is used to drop member responses for a different clan,
    /// to decide whether kick buttons appear, and as the clan id in kick requests.
    /// </summary>
    private static ClanSnapshot currentClan;
    
    /// <summary>
    /// Holds the last non-empty clan list from the server, because an empty response keeps the
    /// previous contents.
    /// </summary>
    public static List<ClanSnapshot> ClansList = new List<ClanSnapshot>();
    private static List<PlayerSnapshotWithScore> membersList = new List<PlayerSnapshotWithScore>();

    /// <summary>
    /// Row pools collected in Init. They grow by cloning their first element and never shrink;
    /// unused rows are only hidden.
    /// </summary>
    private List<LeaderboardPlayerWithButton> playerRows;
    private List<ClanRow> clanRows;
    #region Unity lifecycle

    public override void Init()
    {
        base.Init();

        // The true argument includes inactive children, so rows that start hidden still join the
        // pools; each pool needs at least one row to clone from.
        playerRows = rowsParent.GetComponentsInChildren<LeaderboardPlayerWithButton>(true).ToList();
        clanRows = rowsParent.GetComponentsInChildren<ClanRow>(true).ToList();

        // Every text change refilters the cached ClansList locally without sending a new query.
        searchField.OnTextUpdate.AddListener(RefreshClans);
    }

    public override void Show(object[] args = null)
    {
        // Starts a reload of the player's clan, but the view below is chosen from the
        // PlayerParams.Clan value held at this moment.
        GetMyClan();
        base.Show(args);

        if (StaticData.PlayerParams.Level < levelRequest)
        {
            Show((int)ClanWindowType.Lock);
        }
        else if (string.IsNullOrEmpty(StaticData.PlayerParams.Clan))
        {
            Show((int)ClanWindowType.ClansList);
        }
        else
        {
            Show((int)ClanWindowType.MembersList);
        }
    }

    #endregion Unity lifecycle

    #region Show

    public static void ForceRefresh()
    {
        // Does nothing while the window is missing or inactive, so handlers can call it at any
        // time.
        if (instance == null || !instance.gameObject.activeInHierarchy)
        {
            return;
        }

        instance.Show((int) instance.currentType);
    }
    
    public static void ForceShow(int type)
    {
        if (instance == null || !instance.gameObject.activeInHierarchy)
        {
            return;
        }

        // A negative type redraws the current view.
        instance.Show(type >= 0 ? type : (int)instance.currentType );
    }

    private void RefreshTabs()
    {
        // Below the required level, all three tabs are hidden.
        if (StaticData.PlayerParams.Level < levelRequest)
        {
            membersTab.gameObject.SetActive(false);
            clansTab.gameObject.SetActive(false);
            createTab.gameObject.SetActive(false);
            return;
        }
        
        // Without a clan, the create tab replaces the members tab; the clans tab shows whenever
        // the level check passes.
        if (string.IsNullOrEmpty(StaticData.PlayerParams.Clan))
        {
            createTab.gameObject.SetActive(true);
            membersTab.gameObject.SetActive(false);
        }
        else
        {
            createTab.gameObject.SetActive(false);
            membersTab.gameObject.SetActive(true);
        }

        clansTab.gameObject.SetActive(true);

        // Every view other than the clan list presses the members tab.
        if (currentType == ClanWindowType.ClansList)
        {
            clansTab.SetPress();
            membersTab.SetRelease();
        }
        else
        {
            membersTab.SetPress();
            clansTab.SetRelease();
        }
    }

    public void Show(int type)
    {
        // Rows and elements are hidden before each view, so only what the chosen case shows stays
        // visible.
        currentType = (ClanWindowType) type;
        HideRows();
        HideElements();
        RefreshTabs();
        
        switch (currentType)
        {
            case ClanWindowType.Lock:
                ShowLock();
                break;
            
            case ClanWindowType.ClansList:
                ShowClan();
                break;

            case ClanWindowType.MembersList:
                // Clearing the selection makes ShowMembers show the player's own clan.
                selectedClan = null;
                ShowMembers();
                break;
            
            // Storing MembersList as the current type lets GetMembersHandler redraw when members
            // arrive, since it refreshes only in that view; selectedClan is kept, so ShowMembers
            // shows the picked clan.
            case ClanWindowType.OtherMembersList: 
                // редирект в список участников, только с другим кланом и без галочки на своем поле
                currentType = ClanWindowType.MembersList;
                ShowMembers();
                
                break;
            
            default:
                break;
        }
    }

    public void HideRows()
    {
        for (int i = 0; i < playerRows.Count; i++)
            playerRows[i].gameObject.SetActive(false);
        for (int i = 0; i < clanRows.Count; i++)
            clanRows[i].gameObject.SetActive(false);
    }
    
    public void HideElements()
    {
        connectiongDots.SetActive(false);
        searchField.Hide();
        clanNameField.Hide();
        clanJoinField.Hide();
        message.gameObject.SetActive(false);
        selectBorder.gameObject.SetActive(false);
    }

    #endregion Show
    
    #region Lock

    private void ShowLock()
    {
        message.text = string.Format( Localizator.s("clan_req_level"), levelRequest);
        message.gameObject.SetActive(true);
    }

    #endregion Lock
    
    #region Clans

    private void ShowClan()
    {
        bool hasClan = !string.IsNullOrEmpty(StaticData.PlayerParams.Clan);

        if (!hasClan)
        {
            searchField.Show();
        }
        
        // With a clan, the request asks for 10 clans; without one, it passes -1, and only then is
        // the search field shown.
        GetClans(hasClan ? 10 : -1);

        // Draws the cached list right away with the current filter; GetClansHandler redraws it
        // when the response arrives.
        RefreshClans(searchField.SearchText);
    }

    /// <summary>
    /// Rows are matched to list positions by index, so a clan that is filtered out leaves its row
    /// hidden and matching clans keep their order. The filter is a case-insensitive substring test
    /// on the name, so "ion" matches a clan named "Legion". The player's own clan gets the selected
    /// color and the shared border.
    /// </summary>
    private void RefreshClans(string searchText = null)
    {
        HideRows();

        for (int i = 0; i < ClansList.Count; i++)
        {
            if (!String.IsNullOrEmpty(searchText) && !ClansList[i].Name.ToLower().Contains(searchText.ToLower()))
            {
                continue;
            }
            
            ClanRow row = GetClanRow(i);
            if (ClansList[i].Id == StaticData.PlayerParams.Clan)
            {
                row.Show(ClansList[i].Place, ClansList[i].Score, ClansList[i], selectedFieldColor, selectBorder, SelectClan);
            }
            else
            {
                row.Show(ClansList[i].Place, ClansList[i].Score, ClansList[i], defaultFieldColor,null, SelectClan);
            }
        }
    }

    /// <summary>
    /// Returns the pooled row for an index, or clones the first row and appends the clone when the
    /// pool is too short.
    /// </summary>
    private ClanRow GetClanRow(int index)
    {
        if (clanRows.Count <= index)
        {
            Transform trRoot = selectBorder.parent;

            // If the shared border currently sits inside the template row, it is moved out before
            // cloning so the clone does not get a copy, and then it is put back.
            if (trRoot == clanRows[0].transform)
                selectBorder.SetParent(clanRows[0].transform.parent);
            
            ClanRow newRow = Instantiate(clanRows[0], clanRows[0].transform.parent);
            clanRows.Add(newRow);
            
            selectBorder.SetParent(trRoot);
            return newRow;
        }
        return clanRows[index];
    }

    #endregion Clans

    #region Members

    private void ShowMembers()
    {
        bool hasClan = !string.IsNullOrEmpty(StaticData.PlayerParams.Clan);
        
        // The own clan is shown when nothing is selected or the selection is the player's clan.
        // Because && binds tighter than ||, a null myClan matters only for the second test.
        if (selectedClan == null || myClan != null && selectedClan.Id == myClan.Id)
        {
            clanNameField.Show(myClan);
            clanJoinField.ShowLeave(myClan);
            // Falls back to the clan id in PlayerParams while the myClan snapshot has not loaded
            // yet.
            GetMembers(myClan != null ? myClan.Id : StaticData.PlayerParams.Clan);
            currentClan = myClan;
        }
        else
        {
            // SelectClan has already requested this clan's members. The join button appears only
            // when the player has no clan; otherwise no action button is shown.
            clanNameField.Show(selectedClan);
            if (!hasClan)
            {
                clanJoinField.ShowJoin(selectedClan);
            }
            currentClan = selectedClan;
        }

        // Draws whatever membersList holds now; GetMembersHandler redraws it when the response
        // arrives.
        RefreshMembers();
    }
    
    /// <summary>
    /// Each place is the list position plus one. The player's own row gets the selected color, the
    /// border and no button. When the player owns the clan on screen, every other row gets a kick
    /// button; otherwise rows have no button.
    /// </summary>
    private void RefreshMembers()
    {
        HideRows();
        
        for (int i = 0; i < membersList.Count; i++)
        {
            LeaderboardPlayerWithButton field = GetLeaderboardPlayerField(i);
            if (membersList[i].ID == GameCenterManager.PlayerID)
            {
                field.Show(i + 1, membersList[i].Score, membersList[i], selectedFieldColor, selectBorder, null, String.Empty);
            }
            else if (currentClan != null && currentClan.OwnerId == GameCenterManager.PlayerID)
            {
                field.Show(i + 1, membersList[i].Score, membersList[i], defaultFieldColor, null, KickMember,
                    Localizator.s("kick"));
            }
            else
            {
                field.Show(i + 1, membersList[i].Score, membersList[i], defaultFieldColor, null, null, String.Empty);
            }
        }
    }

    private LeaderboardPlayerWithButton GetLeaderboardPlayerField(int index)
    {
        if (playerRows.Count <= index)
        {
            Transform trRoot = selectBorder.parent;

            // Same cloning scheme as GetClanRow, keeping the shared border out of the clone.
            if (trRoot == playerRows[0].transform)
                selectBorder.SetParent(playerRows[0].transform.parent);
            
            LeaderboardPlayerWithButton newPlayer = Instantiate(playerRows[0], playerRows[0].transform.parent);
            playerRows.Add(newPlayer);
            
            selectBorder.SetParent(trRoot);
            return newPlayer;
        }
        return playerRows[index];
    }

    /// <summary>
    /// Clears the old members first so the immediate redraw in ShowMembers does not list the
    /// previous clan's players, then requests the new clan's members and opens the member view for
    /// it.
    /// </summary>
    private void SelectClan(ClanSnapshot clan)
    {
        selectedClan = clan;
        membersList.Clear();
        GetMembers(selectedClan.Id);
        Show((int) ClanWindowType.OtherMembersList);
    }

    #endregion Members
    
    #region Create

    public void CreateClan()
    {
        CreateClanPopup.ShowStatic();
    }
    
    #endregion Create
    
    #region Events

    private void Awake()
    {
        // Registers the instance and starts loading the player's clan as soon as the object
        // exists, before the window is shown.
        instance = this;
        GetMyClan();
    }

    private void OnDestroy()
    {
        // Stops static handlers and ForceRefresh from reaching a destroyed window.
        instance = null;
    }

    #endregion Events

    /// <summary>
    /// Doubles single quotes so a value stays inside its quoted SQL literal; for example, it's
    /// becomes it''s. Null stays null, and StringBuilder.Append adds nothing for a null string.
    /// </summary>
    internal static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    
    #region Request clans

    public class ClanSnapshot
    {
        #region DB fields
        
        public string Id;
        public string Name;
        public string Owner;
        public string OwnerId;
        public int Members;
        public int Place;
        public int Score;

        /// <summary>
        /// Walks the columns from last to first, so if a name repeats, the first occurrence wins.
        /// Empty names or values and unknown columns are skipped. Numeric fields throw on text that
        /// Convert.ToInt32 cannot parse, and data must be at least as long as columns.
        /// </summary>
        public ClanSnapshot(string[] columns, string[] data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                {
                    continue;
                }
                string key = columns[i];

                switch (key)
                {
                    case "place":
                        Place = Convert.ToInt32(data[i]);
                        break;
                    case "members":
                        Members = Convert.ToInt32(data[i]);
                        break;
                    case "score":
                        Score = Convert.ToInt32(data[i]);
                        break;
                    case "id":
                        Id = data[i];
                        break;
                    case "name":
                        Name = data[i];
                        break;
                    case "owner":
                        Owner = data[i];
                        break;
                    case "ownerid":
                        OwnerId = data[i];
                        break;
                }
            }
        }
        
        #endregion DB fields
    }
    
    /// <summary>
    /// Requests the top clans for this player, passing count as an unquoted number. When offline or
    /// not authorized, it returns without calling onGet.
    /// </summary>
    public static void GetClans(int count, Action onGet = null)
    {
        if (!DataBasePing.IsOnline || !GameCenterManager.Autorized)
        {
            return;
        }

        try
        {
            StringBuilder query = new StringBuilder();

            query.Append("select * from getClansTop('");
            query.Append(EscapeSql(GameCenterManager.PlayerID));
            query.Append("',");
            query.Append(count);
            query.Append(");");

            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(),(columns, data) =>
                GetClansHandler(columns, data, onGet)
            , false, 2f, "getClans"));
            
            Debug.Log("get clans from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: ClanWindow.GetClans sql fail");
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// Drops rows that throw while parsing and rows whose id does not start with "clan". The list
    /// is then redrawn only in the clan list view, with no search text applied, and onGet runs
    /// whenever the handler finishes.
    /// </summary>
    private static void GetClansHandler(string[] columns, List<string[]> data, Action onGet)
    {
        List<ClanSnapshot> clans = new List<ClanSnapshot>();
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                ClanSnapshot clan = new ClanSnapshot(columns, data[i]);

                if (!String.IsNullOrEmpty(clan.Id) && clan.Id.StartsWith("clan"))
                {
                    clans.Add(clan);
                }
            }
            catch (Exception)
            {
            }
        }

        if (clans.Count > 0)
        {
            ClansList = clans;
        }

        if (instance != null && instance.currentType == ClanWindowType.ClansList)
        {
            instance.RefreshClans();
        }
        
        onGet?.Invoke();
    }

    #endregion Request clans
    
    #region Request members

    /// <summary>
    /// Adds score and place to the base player fields, parsing them with the same backward walk
    /// over the columns.
    /// </summary>
    public class PlayerSnapshotWithScore : DataBaseManager.PlayerSnapshot
    {
        #region DB fields
        
        public int Score;
        public int Place;

        public PlayerSnapshotWithScore(string[] columns, string[] data) : base(columns, data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                {
                    continue;
                }
                string key = columns[i];

                switch (key)
                {
                    case "score":
                        Score = Convert.ToInt32(data[i]);
                        break;
                    case "place":
                        Place = Convert.ToInt32(data[i]);
                        break;
                }
            }
        }
        
        #endregion DB fields
    }
    
    public static void GetMembers(string clanId)
    {
        if (!DataBasePing.IsOnline || !GameCenterManager.Autorized)
        {
            return;
        }

        try
        {
            StringBuilder query = new StringBuilder();

            query.Append("select * from getClanMembers('");
            query.Append(EscapeSql(clanId));
            query.Append("');");

            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(),(columns, data) =>
            {
                // The clanId captured here is compared with currentClan when the answer arrives,
                // so an answer for a clan that is no longer shown is ignored; when there is no
                // currentClan, any answer is used.
                if (currentClan == null || currentClan.Id == clanId)
                    GetMembersHandler(columns, data);
            }, false, 2f, "getClanMembers"));
            
            Debug.Log("get clan members from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: ClanWindow.GetMembers sql fail");
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// Keeps only rows whose ID starts with "w". An empty result leaves the previous membersList in
    /// place, and the redraw happens only in the member view.
    /// </summary>
    private static void GetMembersHandler(string[] columns, List<string[]> data)
    {
        List<PlayerSnapshotWithScore> members = new List<PlayerSnapshotWithScore>();
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                PlayerSnapshotWithScore ps = new PlayerSnapshotWithScore(columns, data[i]);

                if (!String.IsNullOrEmpty(ps.ID) && ps.ID.StartsWith("w"))
                {
                    members.Add(ps);
                }
            }
            catch (Exception)
            {
            }
        }

        if (members.Count > 0)
        {
            membersList = members;
        }
        
        if (instance != null && instance.currentType == ClanWindowType.MembersList)
        {
            instance.RefreshMembers();
        }
    }

    #endregion Request members
    
    #region Request my clan

    public static void GetMyClan(Action onComplete = null)
    {
        if (!DataBasePing.IsOnline || !GameCenterManager.Autorized)
        {
            return;
        }

        try
        {
            StringBuilder query = new StringBuilder();

            query.Append("select * from getMyClan('");
            query.Append(EscapeSql(GameCenterManager.PlayerID));
            query.Append("');");

            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(),(columns, data) => GetMyClanHandler(columns, data,onComplete), false, 2f, "getMyClan"));
            
            Debug.Log("get my clan from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: ClanWindow.GetMyClan sql fail");
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// Updates both the cached snapshot and PlayerParams, which Show and RefreshTabs read to choose
    /// views and tabs; it requires a non-null snapshot.
    /// </summary>
    public static void SetMyClan(ClanSnapshot clanSnapshot)
    {
        myClan = clanSnapshot;
        StaticData.PlayerParams.Clan = clanSnapshot.Id;
        StaticData.PlayerParams.ClanName = clanSnapshot.Name;
    }
    
    public static void ResetMyClan()
    {
        myClan = null;
        StaticData.PlayerParams.Clan = null;
        StaticData.PlayerParams.ClanName = null;
    }

    /// <summary>
    /// Returns without calling onComplete when no row comes back. An id of "noclan" in any letter
    /// case clears the cache and PlayerParams.Clan, an id starting with "clan" stores the snapshot,
    /// and any other id leaves both unchanged. onComplete runs whenever a row arrived.
    /// </summary>
    private static void GetMyClanHandler(string[] columns, List<string[]> data, Action onComplete)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            return;
        }

        ClanSnapshot clan = new ClanSnapshot(columns, data[0]);

        if (clan.Id.ToLower() == "noclan")
        {
            myClan = null;
            StaticData.PlayerParams.Clan = null;
        }
        else if (clan.Id.ToLower().StartsWith("clan"))
        {
            myClan = clan;
            StaticData.PlayerParams.Clan = clan.Id;
        }

        onComplete?.Invoke();
    }

    #endregion Request my clan
    
    #region Kick player

    /// <summary>
    /// Asks for confirmation with the player's name in the message; only the confirm action sends
    /// the request and closes the popup.
    /// </summary>
    private void KickMember(DataBaseManager.PlayerSnapshot playerSnapshot)
    {
        PopupWindow.Show(Localizator.s("Warning!"),String.Format(Localizator.s("realykickmember"), playerSnapshot.PlayerParams.Name),
            Localizator.s("kick").ToUpper(),Localizator.s("cancel").ToUpper(), PopupWindow.PopupType.Question,
            () =>
            {
                KickMemberRequest(playerSnapshot);
                PopupWindow.HideStatic();
            }, null);
    }

    #region Kick request

    
    private void KickMemberRequest(DataBaseManager.PlayerSnapshot playerSnapshot)
    {
        if (!DataBasePing.IsOnline || !GameCenterManager.Autorized)
        {
            return;
        }

        try
        {
            StringBuilder query = new StringBuilder();

            query.Append("select * from kickFromClan('");
            query.Append(EscapeSql(GameCenterManager.PlayerID));
            query.Append("','");
            query.Append(EscapeSql(playerSnapshot.ID));
            query.Append("','");
            // currentClan is set here because RefreshMembers offers kick buttons only when
            // currentClan is non-null and owned by the player.
            query.Append(EscapeSql(currentClan.Id));            
            query.Append("');");

            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(),KickMemberHandler, false, 2f, "getClans"));
            
            Debug.Log("kick member from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: ClanWindow.KickMemberRequest sql fail");
            Debug.Log(e);
        }
    }
    
    /// <summary>
    /// On DONE, ForceRefresh re-runs the member view: Show(MembersList) clears selectedClan, so
    /// ShowMembers requests the own clan's members again and the list reloads from the server.
    /// Errors are only logged.
    /// </summary>
    private static void KickMemberHandler(string[] columns, List<string[]> data)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            Debug.Log("ERROR: ClanWindow.KickMemberHandler wrong anser from sql");
            return;
        }
        switch (data[0][0])
        {
            case "ERROR_NotAutorized":
            case "ERROR_WrongUserId":
            case "ERROR_ClanNotExist":
            case "ERROR_IsNotOwner":
                Debug.Log("ERROR: ClanWindow.KickMemberHandler "+data[0][0]);
                break;
            case "DONE":
                Debug.Log("kick from clan was successful");
                ForceRefresh();
                break;
            default:
                Debug.Log("ERROR: ClanWindow.KickMemberHandler wrong anser from sql");
                Debug.Log(data[0][0]);
                break;
        }
    }

    #endregion

    #endregion Kick player
}
