/*
 * Popup for creating a clan at a price of 10000 money. ShowStatic finds or instantiates the single
 * popup, which clears the input and enables the create button only for names longer than five
 * characters. Create checks sign-in and funds, then CreateClanRequest sends a quoted SQL call.
 * CreateClanHandler maps the first returned cell to an error message. On DONE it deducts the
 * price, refreshes the player's clan and hides the popup, so money is taken only after the server
 * reports success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CreateClanPopup : MonoBehaviour
{
    const float createPrice = 10000;

    [SerializeField]
    InputField inputField;

    [SerializeField]
    Text priceText;

    [SerializeField]
    AnimatedButton createButton;

    private IElementAnimator animator;

    #region Static funcs

    private static CreateClanPopup instance;

    static void GenerateWindow()
    {
        if (instance != null)
            return;
        instance = FindObjectOfType<CreateClanPopup>();
        if (instance == null)
        {
            GameObject g = Instantiate(Resources.Load("Prefab/CreateClanPopup") as GameObject);
            // Passing true also finds the component on an inactive child of the prefab.
            instance = g.GetComponentInChildren<CreateClanPopup>(true);
        }
        // The animator is looked up and initialized only the first time, so Init is not repeated
        // on later shows.
        if (instance.animator == null)
        {
            instance.animator = instance.GetComponent<IElementAnimator>();
            if (instance.animator != null)
                instance.animator.Init(false);
        }
    }
    public static void ShowStatic()
    {
        GenerateWindow();
        instance.Show();
    }

    #endregion

    public void Show()
    {
        inputField.text = string.Empty;
        priceText.text = createPrice.ToString("F0");

        // Resets the button state to match the emptied input.
        CheckInputLenght();

        if (animator != null)
            animator.Show();
        else
            gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (animator != null)
            animator.Hide();
        else
            gameObject.SetActive(false);
    }

    public static void StaticHide()
    {
        if (instance == null)
            return;
        instance.Hide();
    }

    public void Create()
    {
        if (!GameCenterManager.Autorized || string.IsNullOrEmpty(GameCenterManager.PlayerID))
            return;

        if (!PlayerInfo.Check(PlayerInfo.Param.Money, createPrice))
        {
            PopupWindow.Show(Localizator.s("no_money"), Localizator.s("no_money_message"));
            return;
        }

        CreateClanRequest(inputField.text);
    }

    public void CheckInputLenght()
    {
        // Names need at least six characters; "abcde" leaves the button disabled.
        createButton.interactable = inputField.text.Length > 5;
    }

    private static string EscapeSql(string value)
    {
        // Doubles single quotes so a value cannot close the SQL string literal; for example,
        // O'Neil becomes O''Neil.
        return value == null ? null : value.Replace("'", "''");
    }

    private void CreateClanRequest(string clanName)
    {
        if (!DataBasePing.IsOnline || !GameCenterManager.Autorized)
            return;

        try
        {
            StringBuilder query = new StringBuilder();
            query.Append("select * from CreateClan('");
            query.Append(EscapeSql(GameCenterManager.PlayerID));
            query.Append("','");
            query.Append(EscapeSql(clanName));
            query.Append("');");

            // WaitPopup.Hide is called from CreateClanHandler once a non-empty answer arrives.
            WaitPopup.Show(3);
            // The query text reads select * from CreateClan('id','name'); and the result rows are
            // handed to CreateClanHandler.
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query.ToString(), CreateClanHandler, false, 2f, string.Empty));

            Debug.Log("create clan from sql done");
        }
        catch (Exception err)
        {
            Debug.Log("Exception: CreateClanPopup.CreateClanRequest sql fail");
            Debug.Log(err);
        }
    }

    private static void CreateClanHandler(string[] columns, List<string[]> data)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            Debug.Log("ERROR: CreateClanPopup.CreateClanHandler wrong anser from sql");
            PopupWindow.Show(Localizator.s("error"), Localizator.s("connection_error"));
            return;
        }

        WaitPopup.Hide();

        // Only the first cell of the first row is inspected; it carries the status code.
        switch (data[0][0])
        {
            case "ERROR_NotAutorized":
            case "ERROR_UserNotExist":
            case "ERROR_UserInClan":
                Debug.Log("ERROR: CreateClanPopup.CreateClanHandler " + data[0][0]);
                PopupWindow.Show(Localizator.s("error"), Localizator.s("connection_error"));
                break;
            case "ERROR_NameExist":
                Debug.Log("ERROR: CreateClanPopup.CreateClanHandler " + data[0][0]);
                PopupWindow.Show(Localizator.s("error"), Localizator.s("clanname_exist"));
                break;
            case "DONE":
                Debug.Log("Leave clan was successful");
                // The price is deducted locally only in this success case.
                PlayerInfo.Add(PlayerInfo.Param.Money, -createPrice);
                ClanWindow.GetMyClan(ClanWindow.ForceRefresh);
                StaticHide();
                break;
            default:
                Debug.Log("ERROR: CreateClanPopup.CreateClanHandler wrong anser from sql");
                PopupWindow.Show(Localizator.s("error"), Localizator.s("connection_error"));
                Debug.Log(data[0][0]);
                break;
        }
    }
}
