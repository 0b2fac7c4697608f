/*
 * Sends player saves, player loads and leaderboard reads and writes to a remote JSON service over
 * HTTP from a Unity MonoBehaviour. Each is a coroutine started by a public method that checks its
 * id argument first. Every request body is hand-built JSON of the form
 * {"signature":…,"playerData":{…}}, and the signature is an MD5 hex digest of an id, the shared
 * securitySig field and the current Unix time in seconds, all made by GenerateSignature. Results
 * reach the caller only through its callback once the WWW request finishes. The two load paths
 * compare the response's signature with one computed from the requested id, and retry once by
 * calling their public method again with retry off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System;
using FullInspector;
using QuameVio.Emoji;

// Designed to support the AWS REST API.
public class EmojiDynamoDB : MonoBehaviour {
    readonly string gamecode = "Emoji";
    readonly string getPlayerDataURL = "https://playerdata-api.example/prod/getplayerdata";
    readonly string getPlayerDataFacebookURL = "https://playerdata-api.example/prod/getplayerdatabyfacebookid";
    readonly string savePlayerDataURL = "https://playerdata-api.example/prod/setplayerdata";
    readonly string getPlayerGiftsURL = "https://playerdata-api.example/prod/getgiftsforplayer";
    readonly string givePlayerGiftsURL = "https://playerdata-api.example/prod/givegifttoplayer";

    readonly string getLeaderboardURL = "https://playerdata-api.example/prod/getmyleaderboard";
    readonly string setLeaderboardURL = "https://playerdata-api.example/prod/recordmyleaderboardscore";

    /// <summary>
    /// Shared secret mixed into every signature between the id and the timestamp; the server must
    /// hold the same value for signatures to match in either direction.
    /// </summary>
    readonly string securitySig = "YOUR_SECURITY_SIGNATURE";

    /// <summary>
    /// Unix epoch in UTC, subtracted from DateTime.UtcNow to get the seconds timestamp used in each
    /// request and signature.
    /// </summary>
    System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    
    /// <summary>
    /// One header dictionary is shared by every request, so changing it affects all calls.
    /// </summary>
    private Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "Content-Type", "application/json" } };

    void Awake()
    {
        LogIt.Log("PRODUCTION: EmojiDynamoDB is using the EmojiPlayers table");
    }


/// <summary>
/// Wraps PlayerData so serialization yields {"playerdata":{…}}; loads expect the response's
/// playerData value in this same shape.
/// </summary>
public class PlayerDataContainer
    {
        public PlayerData playerdata;
        
    }

    #region SAVE / LOAD
    /// <summary>
    /// Returns without calling the callback when playerData is null, so a caller waiting on the
    /// callback gets no answer in that case.
    /// </summary>
    public void SavePlayer(System.Action<bool> callback, PlayerData playerData)
    {
        if (playerData == null)
        {
            LogIt.Error("EmojiDynamoDB", "null playerData");
            return;
        }

        if (string.IsNullOrEmpty(playerData.playerId))
        {
            LogIt.Error("EmojiDynamoDB", "null or empty playerId");
            // Mutates the caller's object: an empty playerId is replaced with the device
            // identifier before saving, and that id also feeds the signature.
            playerData.playerId = SystemInfo.deviceUniqueIdentifier;
        }

        StartCoroutine(SavePlayerCoroutine(callback, playerData));
    }

    IEnumerator SavePlayerCoroutine(System.Action<bool> callback, PlayerData playerData)
    {
        //The whole item. JSON encoded but escaped for C# string.
        //A PlayerData object.
        var playerDataContainer = new PlayerDataContainer()
        {
            playerdata = playerData,
        };

        
        var playerDataContainerJsonString = SerializationHelpers.SerializeToContent<PlayerDataContainer, JsonNetSerializer>(playerDataContainer);

        // Turns the container JSON back into just the inner PlayerData JSON; on null the coroutine
        // ends without invoking the callback.
        playerDataContainerJsonString = ValidatePlayerDataContainer(playerDataContainerJsonString);
        if (string.IsNullOrEmpty(playerDataContainerJsonString))
            yield break;

        //Our complete item.
        //A JSON-encoded string.
        string playerId = playerData.playerId;
        var epochDiff = DateTime.UtcNow - epochStart;
        // Whole seconds since the epoch, truncated by the int cast, so 12.9 seconds becomes "12";
        // the same string goes into the body and the signature so the server can recompute it.
        string cur_time = ((int)epochDiff.TotalSeconds).ToString();

        string playerdata;
        // The facebookId field is included only when set; otherwise the record carries just time,
        // playerid and the player data.
        if( !string.IsNullOrEmpty(playerData.facebookId))
        {
            playerdata = "{\"time\":\"" + cur_time + "\"," +
                                    "\"playerid\":\"" + playerId + "\"," +
                                    "\"facebookId\":\"" + playerData.facebookId + "\"," +
                                    "\"playerdata\":" +
                                    playerDataContainerJsonString + "}";
        }
        else
        {
            playerdata = "{\"time\":\"" + cur_time + "\"," +
                                    "\"playerid\":\"" + playerId + "\"," +
                                    "\"playerdata\":" +
                                    playerDataContainerJsonString + "}";

        }

        // The signature uses playerId, not facebookId, even when a facebookId is sent.
        string body = "{\"signature\":\"" + GenerateSignature(playerId, cur_time) + "\"," +
                    "\"playerData\":" + playerdata + "}";

        // Encode string into byte[] for sending
        byte[] encodedBody = System.Text.Encoding.ASCII.GetBytes(body);

        // Posting a byte body makes WWW send a POST; ASCII encoding turns any non-ASCII character
        // in names or data into '?'.
        var request = new WWW(savePlayerDataURL, encodedBody, requestHeaders);

        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            LogIt.Error("EmojiDynamoDB", "AWS: Save error...\n" + request.error);
            callback(false);
            request.Dispose();
            yield break;
        }

        // Success is only an exact "{}" response body; any other text, even with extra whitespace,
        // is treated as a failed save.
        if (request.text == "{}")
        {
            request.Dispose();
            callback(true);
            yield break;
        }

        LogIt.Error("EmojiDyanmoDB", "AWS: Save Unsuccessful\n" + request.text);
        request.Dispose();
        callback(false);
        yield break;
    }

    /// <summary>
    /// Callback arguments are (success, flag2, flag3, data); failures use (false,true,true) for an
    /// empty id, (false,false,false) for a transport error, (false,true,false) for a server error
    /// message or empty reply, and (false,false,true) for a bad signature or unparsable data.
    /// Public default retry is true, so a load is attempted at most twice.
    /// </summary>
    public void LoadPlayerById(System.Action<bool, bool, bool, PlayerData> callback, string idToLoad, bool isFacebookId, bool retry = true)
    {
        if (string.IsNullOrEmpty(idToLoad))
        {
            LogIt.Error("EmojiDynamoDB", "null or empty idToLoad");
            if (callback != null)
                callback(false, true, true, null);
            return;
        }

        LogIt.Log("Loading player data by " + (isFacebookId ? "FacebookID" : "PlayerID") + " with ID " + idToLoad);
        StartCoroutine(LoadPlayerByPlayerIdCoroutine(callback, idToLoad, isFacebookId, retry));
    }

    /// <summary>
    /// The same id is used in the body and the signature whether it is a player id or a Facebook
    /// id.
    /// </summary>
    IEnumerator LoadPlayerByPlayerIdCoroutine(System.Action<bool, bool, bool, PlayerData> callback, string idToLoad, bool isFacebookId, bool retry = false)
    {
        var epochDiff = DateTime.UtcNow - epochStart;
        string cur_time = ((int)epochDiff.TotalSeconds).ToString();

        string playerdata;
        if (isFacebookId)
            playerdata = "{\"time\":\"" + cur_time + "\"," +
                                 "\"facebookId\":\"" + idToLoad + "\"}";
        else
            playerdata = "{\"time\":\"" + cur_time + "\"," +
                         "\"playerid\":\"" + idToLoad + "\"}";

        string body = "{\"signature\":\"" + GenerateSignature(idToLoad, cur_time) + "\"," +
                     "\"playerData\":" + playerdata + "}";

        // Encode string into byte[] for sending
        byte[] encodedBody = System.Text.Encoding.ASCII.GetBytes(body);

        // Timing start used only by the Facebook-id log line after the request completes.
        float startTime = Time.realtimeSinceStartup;
        if (isFacebookId)
            LogIt.Log(Time.frameCount + " >> Sent out request for FBID " + idToLoad + " ...");

        // The endpoint is chosen by isFacebookId; both take the same body shape except for the id
        // key.
        WWW request = new WWW(isFacebookId ? getPlayerDataFacebookURL : getPlayerDataURL, encodedBody, requestHeaders);
        yield return request;

        if (isFacebookId)
            LogIt.Log(Time.frameCount + " << Completed request for FBID " + idToLoad + " . Time to complete: " + (Time.realtimeSinceStartup - startTime));

        // Only logged; an empty body still falls through to the decoding below and ends in the
        // empty-response branch.
        if (string.IsNullOrEmpty(request.error) && string.IsNullOrEmpty(request.text))
        {
            LogIt.Error(this, "request has no error or text");
        }

        if (!string.IsNullOrEmpty(request.error))
        {
            LogIt.Warn("AWS: WWW error... " + request.error);
            request.Dispose();

            if (retry)
            {
                // Retries by calling the public method with retry false, which starts a fresh
                // coroutine with a new timestamp; this coroutine then ends without calling the
                // callback itself.
                LoadPlayerById(callback, idToLoad, isFacebookId, false);
            }
            else
            {
                callback(false, false, false, null);
            }
            yield break;
        }

        if (request.bytesDownloaded <= 0)
        {
            LogIt.Error(this, "Received response with bytesDownloaded " + request.bytesDownloaded);
        }

        // Any reply that does not decode to a JSON object (empty text, an array, invalid JSON)
        // becomes an empty Hashtable, so the key checks below send it to the empty-response
        // branch.
        var response = Sony.MiniJSON.jsonDecode(request.text) as Hashtable ?? new Hashtable();
        PlayerData loadedPlayerData = null;
        if (response.ContainsKey("playerData"))
        {
            //Just deeserialize into a PlayerDataContainer.
            var playerContainer = SerializationHelpers.DeserializeFromContent<PlayerDataContainer, JsonNetSerializer>(Sony.MiniJSON.jsonEncode(response["playerData"]));
            if (playerContainer != null)
                loadedPlayerData = playerContainer.playerdata;
            else
                LogIt.Warn("AWS: Cannot parse...\n" + response["playerData"]);
        }
        else
        {
            if (response.ContainsKey("errorMessage"))
            {
                LogIt.Log(Time.frameCount + " Got error message: " + response["errorMessage"].ToString() + " for ID: " + idToLoad);
                //Check for a 404.
                if (response["errorMessage"].ToString().Contains("404"))
                {
                    LogIt.Warn("AWS: No player record found for ID: " + idToLoad + " .\nThe record is likely on another environment, or has been deleted.");
                }

                request.Dispose();
                if (retry)
                {
                    LoadPlayerById(callback, idToLoad, isFacebookId, false);
                }
                else
                {
                    callback(false, true, false, null);
                }
                yield break;
            }
            else
            {
                LogIt.Error(this, "EmojiDynamoDB receieved an empty response!");

                if (retry)
                {
                    LoadPlayerById(callback, idToLoad, isFacebookId, false);
                }
                else
                {
                    callback(false, true, false, null);
                }
                yield break;
            }
        }



        LogIt.Log(Time.frameCount + " Checking received player data.");
        if (loadedPlayerData != null)
        {
            // Checks the response's own time and signature against a signature rebuilt from the
            // requested id, so a reply signed for a different id is rejected.
            if (!VerifySignature(response["time"].ToString(), idToLoad, response["signature"].ToString()))
            {
                LogIt.Warn("Invalid signature, will not load player data.");
                request.Dispose();

                if (retry)
                {
                    LoadPlayerById(callback, idToLoad, isFacebookId, false);
                }
                else
                {
                    callback(false, false, true, null);
                }
            }
            else
            {
                Debug.Log("\n   Sync complete, we should see this BEFORE the now-awarding message!");
                if (isFacebookId)
                    loadedPlayerData.facebookId = idToLoad;
                LogIt.Log("Successfully loaded player data.");
                callback(true, false, false, loadedPlayerData);
                request.Dispose();
                yield break;
            }
        }
        else
        {
            LogIt.Warn("AWS: Cannot parse JSON for ID " + idToLoad + "\n" + request.text);

            request.Dispose();

            if (retry)
            {
                LoadPlayerById(callback, idToLoad, isFacebookId, false);
            }
            else
            {
                callback(false, false, true, null);
            }
            yield break;
        }

        // Reached only after the invalid-signature branch, which has no yield break of its own.
        LogIt.Log(Time.frameCount + " reached end of coroutine.");
    }
    #endregion

    #region LEADERBOARD
    // Saves score to cloud leaderboard server
    public void SetLeaderboardScore(System.Action<bool> callback, string playerId, int score, string facebookId = null, string playerName = null,  int accountLevel = 0)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            LogIt.Error("EmojiDynamoDB", "null or empty playerId");
            if (callback != null)
                callback(false);
            return;
        }

        StartCoroutine(SetLeaderboardScoreCoroutine(callback, playerId, score, facebookId, playerName, accountLevel));
    }

    IEnumerator SetLeaderboardScoreCoroutine(System.Action<bool> callback, string playerId, int score, string facebookId, string playerName, int accountLevel)
    {
        var epochDiff = DateTime.UtcNow - epochStart;
        string cur_time = ((int)epochDiff.TotalSeconds).ToString();

        string playerdata = "{\"time\":\"" + cur_time + "\"," +
                                    "\"playerid\":\"" + playerId + "\"," +
                                    "\"facebookid\":\"" + facebookId + "\"," +
                                    "\"playerName\":\"" + playerName + "\"," +
                                    "\"score\":" + score + "," +
                                    "\"accountLevel\":" + accountLevel + "}";
        string body = "{\"signature\":\"" + GenerateSignature(playerId, cur_time) + "\"," +
            "\"playerData\":" + playerdata + "}";
        Debug.Log("Sending data : \n" + body);
        // Encode string into byte[] for sending
        byte[] encodedBody = System.Text.Encoding.ASCII.GetBytes(body);

        WWW request = new WWW(setLeaderboardURL, encodedBody, requestHeaders);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            LogIt.Error("EmojiDynamoDB", "AWS: Save error...\n" + request.error);
            callback(false);
            request.Dispose();
            yield break;
        }

        // Same rule as saving: only an exact "{}" body counts as success.
        if(request.text != "{}")
        {
          LogIt.Error("EmojiDyanmoDB", "AWS: Save Unsuccessful\n" + request.text);
            request.Dispose();
            callback(false);
            yield break;
        }

        request.Dispose();
        callback(true);
        yield break;
    }

    // Loads all records of current event
    public void GetMyLeaderboard(System.Action<bool, List<LeaderboardElement>> callback, string idToLoad, bool getCurrent, List<string> facebookIds = null, bool retry = false)
    {
        if (string.IsNullOrEmpty(idToLoad))
        {
            LogIt.Error("EmojiDynamoDB", "null or empty idToLoad");
            if (callback != null)
                callback(false, null);
            return;
        }

        StartCoroutine(GetMyLeaderboardCoroutine(callback, idToLoad, getCurrent, facebookIds, retry));
    }

    IEnumerator GetMyLeaderboardCoroutine(System.Action<bool, List<LeaderboardElement>> callback, string idToLoad,  bool getCurrent, List<string> facebookIds, bool retry = false)
    {

        // Builds a quoted, comma-separated id string, e.g. ["a","b"] becomes "'a','b'," and then
        // "'a','b'" after the trailing comma is trimmed; an empty list stays "" because the trim
        // runs only when Count is above zero, which avoids Substring(0, -1).
        string fbids = string.Empty;
        if(facebookIds != null)
        {
            for(int i = 0; i < facebookIds.Count; i++)
            {
                fbids += "'" + facebookIds[i] + "',";
            }

            if(facebookIds.Count > 0)
            {
                fbids = fbids.Substring(0, fbids.Length - 1);
            }
        }

        var epochDiff = DateTime.UtcNow - epochStart;
        string cur_time = ((int)epochDiff.TotalSeconds).ToString();

        // getcurrent is sent as the number 1 or 0, not as a JSON boolean.
        string playerdata = "{\"time\":\"" + cur_time + "\"," +
                                    "\"playerid\":\"" + idToLoad + "\"," +
                                    "\"facebookids\":\"" + fbids + "\"," +
                                    "\"getcurrent\":" + (getCurrent ? "1" : "0") + "}";
        

        string body = "{\"signature\":\"" + GenerateSignature(idToLoad, cur_time) + "\"," +
                     "\"playerData\":" + playerdata + "}";
        // Encode string into byte[] for sending
        byte[] encodedBody = System.Text.Encoding.ASCII.GetBytes(body);

        float startTime = Time.realtimeSinceStartup;
        WWW request = new WWW(getLeaderboardURL, encodedBody, requestHeaders);
        yield return request;

        if (string.IsNullOrEmpty(request.error) && string.IsNullOrEmpty(request.text))
        {
            LogIt.Error(this, "request has no error or text");
        }

        if (!string.IsNullOrEmpty(request.error))
        {
            LogIt.Warn("AWS: WWW error... " + request.error);
            request.Dispose();

            if (retry)
            {
                GetMyLeaderboard(callback, idToLoad, getCurrent, facebookIds, false );
            }
            else
            {
                callback(false,  null);
            }
            yield break;
        }

        if (request.bytesDownloaded <= 0)
        {
            LogIt.Error(this, "Received response with bytesDownloaded " + request.bytesDownloaded);
        }

        var response = Sony.MiniJSON.jsonDecode(request.text) as Hashtable ?? new Hashtable();
        List<LeaderboardElement> fetchedLeaderboard = new List<LeaderboardElement>();
        if (response.ContainsKey("leaderboard"))
        {
            // Any missing key, null value, non-list leaderboard or unparsable date or number
            // throws inside this loop; the catch sets the list to null so the whole reply is
            // treated as unparsable, with no partial list.
            try
            {
                ArrayList jsonList = response["leaderboard"] as ArrayList;
                for(int i = 0; i < jsonList.Count; i++)
                {
                    Hashtable ht = jsonList[i] as Hashtable;
                    LeaderboardElement le = new LeaderboardElement();
                    le.playerId = ht["idPlayer"].ToString();
                    le.facebookId =  ht["facebookid"].ToString();
                    le.playerName = ht["playerName"].ToString();
                    // DateTime.Parse uses the device's current culture, so the service's date
                    // format has to be readable under it.
                    le.lastUpdatedOn = DateTime.Parse( ht["lastUpdatedOn"].ToString() );
                    le.score = Convert.ToInt32( ht["score"] );
                    le.previousScore = Convert.ToInt32( ht["previousScore"] );
                    le.accountLevel = Convert.ToInt32( ht["accountLevel"] );


                    fetchedLeaderboard.Add(le);
                }
                
            }
            catch
            {
                fetchedLeaderboard = null;
                LogIt.Warn("AWS: Cannot parse...\n" + response["leaderboard"]);
            }
        }
        else
        {
            if (response.ContainsKey("errorMessage"))
            {
                LogIt.Log(Time.frameCount + " Got error message: " + response["errorMessage"].ToString() + " for ID: " + idToLoad);
                //Check for a 404.
                if (response["errorMessage"].ToString().Contains("404"))
                {
                    LogIt.Warn("AWS: Received a 404 looking for leaderboard.");
                }

                request.Dispose();
                if (retry)
                {
                    GetMyLeaderboard(callback, idToLoad, getCurrent, facebookIds, false);
                }
                else
                {
                    callback( false, null);
                }
                yield break;
            }
            else
            {
                LogIt.Error(this, "EmojiDynamoDB receieved an empty response!");

                if (retry)
                {
                    GetMyLeaderboard(callback, idToLoad, getCurrent, facebookIds, false);
                }
                else
                {
                    callback( false, null);
                }
                yield break;
            }
        }


        LogIt.Log(Time.frameCount + " Checking received leaderboard.");
        if (fetchedLeaderboard != null)
        {
            // As with player loads, the signature must match idToLoad and the response's own time
            // value.
            if (!VerifySignature(response["time"].ToString(), idToLoad, response["signature"].ToString()))
            {
                LogIt.Warn("Invalid signature, will not load player data.");
                request.Dispose();

                if (retry)
                {
                    GetMyLeaderboard(callback, idToLoad, getCurrent, facebookIds, false);
                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                LogIt.Log("Successfully loaded leaderboard.");
                callback( true, fetchedLeaderboard);
                request.Dispose();
                yield break;
            }
        }
        else
        {
            LogIt.Warn("AWS: Cannot parse JSON for ID " + idToLoad + "\n" + request.text);

            request.Dispose();

            if (retry)
            {
                GetMyLeaderboard(callback, idToLoad, getCurrent, facebookIds, false);
            }
            else
            {
                callback( false, null);
            }
            yield break;
        }

        // Reached only after the invalid-signature branch, since every other branch yields break.
        LogIt.Log(Time.frameCount + " reached end of coroutine.");
    }

    #endregion

    #region security
    /// <summary>
    /// Returns true only when the received signature equals the recomputed one exactly, including
    /// the lowercase hex produced by GenerateSignature.
    /// </summary>
    private bool VerifySignature(string time, string playerId, string receivedSignature)
    {
        //First let's do a little test to ensure the string is appropriately filled out.
        if (time.Length < 5) //timestamp should never be that short
        {
            return false;
        }

        var desiredSig = GenerateSignature(playerId, time);

        if (desiredSig == receivedSignature)
        {
            return true;
        }

        return false;
    }

    #region OLD
    /// <summary>
    /// Like VerifySignature, but the gift total is appended to the id as text before hashing, so
    /// "p1" with 5 signs "p15".
    /// </summary>
    private bool VerifySignature2(string time, string playerId, string receivedSignature, int totalGift)
    {
        //First let's do a little test to ensure the string is appropriately filled out.
        if (time.Length < 5) //timestamp should never be that short
        {
            return false;
        }

        var desiredSig = GenerateSignature(playerId + totalGift.ToString(), time);

        if (desiredSig == receivedSignature)
        {
            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Hashes the UTF-8 bytes of playerid + securitySig + time with MD5 and returns 32 lowercase
    /// hex characters, e.g. BitConverter's "0A-1B-…" becomes "0a1b…"; the order of the three parts
    /// must match the server's.
    /// </summary>
    private string GenerateSignature(string playerid, string time)
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(playerid + securitySig + time);

        var md5 = new MD5CryptoServiceProvider();
        byte[] hash = md5.ComputeHash(data);

        string output = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        return output;
    }

    /// <summary>
    /// Uses a different concatenation order, secret + time + units + quantity + playerid, so its
    /// digests never line up with GenerateSignature's for the same inputs.
    /// </summary>
    private string GenerateSignature2(string playerid, string time, string units, string quantity)
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(securitySig + time + units + quantity + playerid);

        var md5 = new MD5CryptoServiceProvider();
        byte[] hash = md5.ComputeHash(data);

        string output = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        return output;
    }
    #endregion

    #region Coroutine Helpers
    /// <summary>
    /// Reverses UTF-16 code units, so a surrogate pair comes out with its halves swapped; a null
    /// argument throws.
    /// </summary>
    public static string Reverse(string s)
    {
        char[] charArray = s.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }
    #endregion

    #region Data Validation
    /// <summary>
    /// Expects the serialized container {"playerdata":{…}} and returns only the re-encoded inner
    /// value, or null with a logged error when the input is empty, not JSON, not an object, or
    /// lacks a non-null playerdata key.
    /// </summary>
    string ValidatePlayerDataContainer(string playerDataContainerJsonString)
    {
        if (string.IsNullOrEmpty(playerDataContainerJsonString))
        {
            LogIt.Error("EmojiDynamoDB", "null or empty playerDataContainerJsonString");
            return null;
        }

        var decodedObject = Sony.MiniJSON.jsonDecode(playerDataContainerJsonString);
        if (decodedObject == null)
        {
            LogIt.Error("EmojiDynamoDB", "null decodedObject");
            return null;
        }

        var decodedHashtable = decodedObject as Hashtable;
        if (decodedHashtable == null)
        {
            LogIt.Error("EmojiDynamoDB", "null decodedHashtable");
            return null;
        }

        var playerDataElement = decodedHashtable["playerdata"];
        if (playerDataElement == null)
        {
            LogIt.Error("EmojiDynamoDB", "null element");
            return null;
        }

        // The result is spliced raw into the save body, so it must be a complete JSON value.
        return Sony.MiniJSON.jsonEncode(playerDataElement);
    }
    #endregion
}
