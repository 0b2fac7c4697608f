// The social parts of the Base scene: the Facebook buttons, the inbox, send-lives, leaderboard and weekly reward popups,
// and the objects behind them (leaderboard service, player data server, deep links, the in-app message blocker).
using System.Collections.Generic;
using System.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using QuameVio.Purchasing.Example;
using QuameVio.Social;
using Sony;
using UnityEngine;
using UnityEngine.UI;

public static class SocialPrefabs
{
    // The scene's leaderboard service and player data server; deep links and the blocker once a run (they outlive the scene).
    public static void Services()
    {
        Build.Make<BaseLeaderboardService>(new GameObject("LeaderboardService"));
        Build.Make<EmojiDynamoDB>(new GameObject("EmojiDynamoDB"));
        if (Object.FindObjectOfType<Deeplinks>() == null)
        {
            var deeplinks = new GameObject("Deeplinks");
            Object.DontDestroyOnLoad(deeplinks);
            Build.Make<Deeplinks>(deeplinks);
            Build.Make<IAMBlocker>(new GameObject("IAMBlocker")).GetComponentInChildren<Image>().enabled = false;
        }
        // A development build's debug panels, when PLAYER_DEBUG_PANELS is set: the cheat buttons (named after their
        // methods) and the store test panel (OnGUI).
        if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("PLAYER_DEBUG_PANELS")))
        {
            GameObject panel = Build.Object("CheatPanel", null, typeof(IAPExample));
            var cheats = panel.AddComponent<DailiesCheatButton>();
            foreach (string method in new[] { "TestDaily", "TestBoosters", "TestLeaderboard", "SkipTutorial", "CompleteFirstTwoMissions", "SelbetiaMergeTest" })
            {
                Click(Build.Object(method, panel.transform, typeof(Button)), cheats, method);
            }
        }
    }

    // The title screen's Facebook button (hidden once logged in).
    public static GameObject Title(GameObject screen)
    {
        Connect(screen.GetComponentsInChildren<Button>(true).First(b => b.name == "FacebookButton").gameObject, true);
        return screen;
    }

    public static IEnumerable<PopupConfig> Popups()
    {
        return new[]
        {
            new PopupConfig { key = "InboxPopup", popupPrefab = Inbox() },
            new PopupConfig { key = "SendLifeToFriend", popupPrefab = SendLives() },
            new PopupConfig { key = "LeaderBoardPopup", popupPrefab = Leaderboard() },
            new PopupConfig { key = "BoxRewardPopup", popupPrefab = Filled(Popup<BoxRewardPopup>("BoxRewardPopup", "Weekly reward")) },
        };
    }

    // Friends' hearts and requests, one MailItem each; "SendLivesButton" opens the send-lives popup.
    private static GameObject Inbox()
    {
        GameObject item = Build.Object("MailItem", null);
        GameObject accept = Build.Object("AcceptButton", item.transform, typeof(Button));
        MailItem mail = Build.Make<MailItem>(item, "m_messageText", Label(item, "MessageText", ""), "m_buttonText", Label(accept, "ButtonText", ""));
        Click(accept, mail, "AcceptMail");
        InboxPopup popup = Popup<InboxPopup>("InboxPopup", "Inbox");
        GameObject messages = Build.Object("Messages", popup.transform);
        Build.Set(popup, "m_messagesParent", messages.transform);
        Build.Set(popup, "m_mailGrid", Build.Object("MailGrid", messages.transform).transform);
        Build.Set(popup, "m_noMessagesParent", Label(popup.gameObject, "NoMessages", "No messages").transform);
        Build.Set(popup, "m_mailItemPrefab", mail);
        Build.Set(popup, "m_sendAllButton", Click(Build.Object("SendLivesButton", popup.transform, typeof(Button)), popup, "RequestToSendLives"));
        Build.Set(popup, "m_facebookButton", FacebookButton(popup.transform));
        return Filled(popup);
    }

    // The friends, one SendLivesItem (name and "SendToggle") each; "SendButton" sends hearts to the chosen ones.
    private static GameObject SendLives()
    {
        GameObject item = Build.Object("SendLivesItem", null);
        SendLivesItem friend = Build.Make<SendLivesItem>(item, "m_playerName", Label(item, "FriendName", ""),
            "m_toggleItem", Build.Object("SendToggle", item.transform, typeof(Toggle)).GetComponent<Toggle>());
        SendLifeToFriendPopup popup = Popup<SendLifeToFriendPopup>("SendLifeToFriendPopup", "Send lives");
        Build.Set(popup, "m_sendLivesItemPrefab", friend);
        Build.Set(popup, "m_noFriendsParent", Label(popup.gameObject, "NoFriends", "No friends yet").transform);
        Build.Set(popup, "m_sendLivesButton", Click(Build.Object("SendButton", popup.transform, typeof(Button)), popup, "HandleSendLivesButtonClick"));
        return Filled(popup);
    }

    // The week's top ten (rank, name, score a slot), the time left, and the connect button for players not logged in.
    private static GameObject Leaderboard()
    {
        GameObject item = Build.Object("LeaderBoardItem", null);
        LeaderBoardItem slot = Build.Make<LeaderBoardItem>(item, "rank", Label(item, "Rank", ""), "playerName", Label(item, "PlayerName", ""),
            "score", Label(item, "Score", ""));
        LeaderBoardPopup popup = Popup<LeaderBoardPopup>("LeaderBoardPopup", "Leaderboard");
        Text countdown = Label(popup.gameObject, "Countdown", "");
        countdown.gameObject.AddComponent<PacPopTextWithFieldLocalizer>().id = "Ends in {0}";
        Build.Set(popup, "m_countdownText", countdown.GetComponent<PacPopTextWithFieldLocalizer>());
        Build.Set(popup, "m_itemPrefab", slot);
        Build.Set(popup, "m_connectButton", FacebookButton(popup.transform));
        // Saved inactive: its own Start (which makes the slots) hides AnimatorPopup's, which would hide it.
        popup.gameObject.SetActive(false);
        return Filled(popup);
    }

    // A "FacebookButton" under parent that connects to Facebook (or logs out once connected) when its popup makes it active.
    public static FacebookButton FacebookButton(Transform parent)
    {
        return Connect(Build.Object("FacebookButton", parent, typeof(Button)), false);
    }

    // A FacebookButton on a button object: clicking calls ButtonClicked, as wired in the Inspector.
    private static FacebookButton Connect(GameObject go, bool title)
    {
        var button = go.GetComponent<Button>();
        var facebook = go.AddComponent<FacebookButton>();
        Build.Set(facebook, "m_buttonScript", button);
        Build.Set(facebook, "m_connetToText1", Label(go, "ConnectText", "Connect to Facebook"));
        Build.Set(facebook, "m_logOut", Label(go, "LogOutText", "Log out"));
        Build.Set(facebook, "m_titleButton", title);
        Build.Fill(facebook);
        Click(go, facebook, "ButtonClicked");
        return facebook;
    }

    private static Button Click(GameObject go, MonoBehaviour target, string method)
    {
        Build.Make<ClickCall>(go, "target", target, "method", method);
        return go.GetComponent<Button>();
    }

    private static T Popup<T>(string name, string title) where T : AnimatorPopup
    {
        GameObject go = Build.Object(name, null, typeof(Animator));
        Label(go, "Title", title);
        return go.AddComponent<T>();
    }

    private static GameObject Filled(Component popup)
    {
        Build.Fill(popup);
        return popup.gameObject;
    }

    private static Text Label(GameObject parent, string name, string text)
    {
        Text label = Build.Object(name, parent.transform, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }
}
