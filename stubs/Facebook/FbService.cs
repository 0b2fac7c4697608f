// Stand-in for the company's Facebook wrapper FbService (_ExternalLibraries/FbService): one local sign-in
// (see DESIGN.md). The player's id, name, friends and app requests (hearts) live in facebook.json in
// Application.persistentDataPath: {"loggedIn":false,"id":"...","name":"...","friends":{"id":"name"},
// "requests":[{"id":"...","from":"...","to":"...","data":"SentLife|RequestLife","message":"..."}]}.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Every property here reloads facebook.json, and every change writes it back. Unlike the Facebook
/// SDK, Login never reaches Facebook, never fails or is cancelled, and always succeeds on the next
/// frame.
/// </summary>
public interface IFacebookService
{
    event Action FacebookInitDoneEvent;
    event Action<bool> FacebookHideUnityEvent;
    event Action LoginStartedEvent;
    event Action LoginSuccessEvent;
    event Action LoginCancelledEvent;
    event Action<string> LoginFailedEvent;
    bool IsInitialized { get; }
    bool IsLoggedIn { get; }
    string UserID { get; }
    string UserName { get; }
    void InitService();
    void Login(string[] permissions);
    void LogOut();
}

public class FbService : IFacebookService
{
    public enum MessageType
    {
        SentLife,
        RequestLife
    }

    private class Request
    {
        public string id;
        public string from;
        public string to;
        public string data;
        public string message;
    }

    private class Account
    {
        public bool loggedIn;
        public string id = "local-player";
        public string name = "Local Player";
        public Dictionary<string, string> friends = new Dictionary<string, string>();
        public List<Request> requests = new List<Request>();
        public int lastRequest;
    }

    public static readonly FbService instance = new FbService();

    public event Action FacebookInitDoneEvent;
    public event Action<bool> FacebookHideUnityEvent;
    public event Action LoginStartedEvent;
    public event Action LoginSuccessEvent;
    public event Action LoginCancelledEvent;
    public event Action<string> LoginFailedEvent;

    public bool IsInitialized { get; private set; }

    public bool IsLoggedIn
    {
        get { return Load().loggedIn; }
    }

    public string UserID
    {
        get { Account a = Load(); return a.loggedIn ? a.id : null; }
    }

    public string UserName
    {
        get { Account a = Load(); return a.loggedIn ? a.name : null; }
    }

    public Dictionary<string, string> Friends
    {
        get { Account a = Load(); return a.loggedIn ? a.friends : new Dictionary<string, string>(); }
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "facebook.json"); }
    }

    private static Account Load()
    {
        return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Account>(File.ReadAllText(FilePath)) : new Account();
    }

    private static void Save(Account a)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(a, Formatting.Indented));
    }

    public void InitService()
    {
        IsInitialized = true;
        if (FacebookInitDoneEvent != null) FacebookInitDoneEvent();
    }

    // As the SDK's log-in dialog does, the answer comes on a later frame.
    public void Login(string[] permissions)
    {
        if (LoginStartedEvent != null) LoginStartedEvent();
        new GameObject("FbService login").AddComponent<LoginAnswer>().service = this;
    }

    private class LoginAnswer : MonoBehaviour
    {
        public FbService service;

        private void Update()
        {
            service.Answer();
            Destroy(gameObject);
        }
    }

    private void Answer()
    {
        Account a = Load();
        a.loggedIn = true;
        Save(a);
        Debug.Log("FbService: logged in as " + a.id + " (" + a.name + ")");
        if (LoginSuccessEvent != null) LoginSuccessEvent();
    }

    public void LogOut()
    {
        Account a = Load();
        a.loggedIn = false;
        Save(a);
    }

    public void GetProfilePicture(string id, Action<string, Texture2D> callback)
    {
        callback(id, new Texture2D(100, 100) { name = "picture_" + id });
    }

    public void GetFirstLastName(string id, Action<string, string> callback)
    {
        Account a = Load();
        string name;
        if (id == a.id) name = a.name;
        else if (!a.friends.TryGetValue(id, out name)) name = "";
        int space = name.IndexOf(' ');
        callback(space < 0 ? name : name.Substring(0, space), space < 0 ? "" : name.Substring(space + 1));
    }

    public void GetAppRequests(Action<IGraphResult> callback)
    {
        Account a = Load();
        List<object> data = new List<object>();
        foreach (Request r in a.requests)
        {
            if (r.to != a.id) continue;
            string fromName;
            a.friends.TryGetValue(r.from, out fromName);
            data.Add(new Dictionary<string, object>
            {
                { "id", r.id },
                { "message", r.message },
                { "data", r.data },
                { "from", new Dictionary<string, object> { { "id", r.from }, { "name", fromName ?? r.from } } }
            });
        }
        Dictionary<string, object> result = new Dictionary<string, object> { { "data", data } };
        callback(new FbResult { ResultDictionary = result, RawResult = JsonConvert.SerializeObject(result) });
    }

    public void SendHeartsToListOfFriends(List<string> ids, Action<IAppRequestResult> callback, string message, string title)
    {
        string raw = AddRequests(ids, MessageType.SentLife, message);
        if (callback != null) callback(new FbResult { RawResult = raw });
    }

    public void AskFriendsForHearts()
    {
        AddRequests(new List<string>(Friends.Keys), MessageType.RequestLife, "Ask your friends for lives");
    }

    private static string AddRequests(List<string> ids, MessageType type, string message)
    {
        Account a = Load();
        a.lastRequest++;
        foreach (string to in ids)
        {
            a.requests.Add(new Request { id = a.lastRequest + "_" + to, from = a.id, to = to, data = type.ToString(), message = message });
        }
        Save(a);
        Debug.Log("FbService: app request " + a.lastRequest + " " + type + " to " + string.Join(",", ids));
        return JsonConvert.SerializeObject(new Dictionary<string, object> { { "request", a.lastRequest.ToString() }, { "to", ids } });
    }

    public void DeleteMessageId(string id, Action<IGraphResult> callback)
    {
        Account a = Load();
        int removed = a.requests.RemoveAll(r => r.id == id);
        Save(a);
        FbResult result = removed > 0
            ? new FbResult { RawResult = "{\"success\":true}" }
            : new FbResult { Error = "Unknown request " + id };
        if (callback != null) callback(result);
    }

    // One heart a friend until that friend collects it (the request leaves the file).
    public bool CanSendLifeToFriend(string friendId)
    {
        Account a = Load();
        return !a.requests.Exists(r => r.from == a.id && r.to == friendId && r.data == "SentLife");
    }
}
