// Stand-in for the player-data/leaderboard REST API that src/Database/EmojiDynamoDB.cs calls (see DESIGN.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    // Requests are {"signature": md5(id + secret + time), "playerData": {"time", "playerid" or "facebookId", ...}}.
    // State: {"players": {playerid: saved item}, "facebook": {facebookId: playerid}, "scores": {week start: {playerid: entry}}}.
    internal class PlayerApi
    {
        private const string Secret = "YOUR_SECURITY_SIGNATURE";
        private readonly string m_dataFile;
        private readonly JObject m_data;

        internal PlayerApi(string dataFile)
        {
            m_dataFile = dataFile;
            m_data = (dataFile != null && File.Exists(dataFile) ? Parse(File.ReadAllText(dataFile)) : null) ?? new JObject();
            foreach (string key in new[] { "players", "facebook", "scores" })
            {
                if (m_data[key] == null)
                {
                    m_data[key] = new JObject();
                }
            }
        }

        // The reply text, or null (404) for a path that is not an endpoint.
        internal string Handle(string path, string text, out int status)
        {
            status = 200;
            string name = path.StartsWith("/prod/") ? path.Substring(6) : "";
            string[] names = { "setplayerdata", "getplayerdata", "getplayerdatabyfacebookid", "recordmyleaderboardscore", "getmyleaderboard" };
            if (!names.Contains(name))
            {
                status = 404;
                return null;
            }
            JObject body = Parse(text);
            JObject data = body == null ? null : body["playerData"] as JObject;
            if (data == null)
            {
                status = 400;
                return Error("400 no playerData");
            }
            string id = (string)data[name == "getplayerdatabyfacebookid" ? "facebookId" : "playerid"];
            string time = (string)data["time"];
            if (string.IsNullOrEmpty(id) || time == null || (string)body["signature"] != Sign(id, time))
            {
                status = 403;
                return Error("403 bad signature");
            }
            JObject players = (JObject)m_data["players"];
            JObject facebook = (JObject)m_data["facebook"];
            switch (name)
            {
                case "setplayerdata":
                    players[id] = data;
                    if (!string.IsNullOrEmpty((string)data["facebookId"]))
                    {
                        facebook[(string)data["facebookId"]] = id;
                    }
                    Save();
                    return "{}";
                case "recordmyleaderboardscore":
                    JObject week = Week(0);
                    int best = week[id] == null ? 0 : (int)week[id]["score"];
                    week[id] = new JObject
                    {
                        ["idPlayer"] = id,
                        ["facebookid"] = (string)data["facebookid"] ?? "",
                        ["playerName"] = (string)data["playerName"] ?? "",
                        ["lastUpdatedOn"] = DateTime.UtcNow.ToString("o"),
                        ["score"] = Math.Max(best, (int)data["score"]),
                        ["previousScore"] = best,
                        ["accountLevel"] = (int?)data["accountLevel"] ?? 0,
                    };
                    Save();
                    return "{}";
                case "getmyleaderboard":
                    HashSet<string> friends = new HashSet<string>(((string)data["facebookids"] ?? "").Split(',')
                        .Select(s => s.Trim().Trim('\'')).Where(s => s != ""));
                    IEnumerable<JToken> group = Week((int)data["getcurrent"] == 1 ? 0 : -7).Properties().Select(p => p.Value)
                        .Where(e => (string)e["idPlayer"] == id || friends.Contains((string)e["facebookid"]));
                    return Signed(id, new JObject { ["leaderboard"] = new JArray(group.OrderByDescending(e => (int)e["score"])) });
                default:
                    string playerId = name == "getplayerdata" ? id : (string)facebook[id];
                    JToken record = playerId == null ? null : players[playerId];
                    if (record == null)
                    {
                        return Error("404 no player record for " + id);
                    }
                    return Signed(id, new JObject { ["playerData"] = record.DeepClone() });
            }
        }

        // The scores of the week (Sunday to Saturday, UTC) that starts offsetDays after this week's start.
        private JObject Week(int offsetDays)
        {
            DateTime today = DateTime.UtcNow.Date;
            string key = today.AddDays(offsetDays - (int)today.DayOfWeek).ToString("yyyy-MM-dd");
            JObject scores = (JObject)m_data["scores"];
            if (scores[key] == null)
            {
                scores[key] = new JObject();
            }
            return (JObject)scores[key];
        }

        private static string Signed(string id, JObject reply)
        {
            string time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            reply["time"] = time;
            reply["signature"] = Sign(id, time);
            return reply.ToString(Formatting.None);
        }

        private static string Error(string message)
        {
            return new JObject { ["errorMessage"] = message }.ToString(Formatting.None);
        }

        private static string Sign(string id, string time)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(id + Secret + time)));
        }

        private static JObject Parse(string text)
        {
            try
            {
                return JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private void Save()
        {
            if (m_dataFile != null)
            {
                File.WriteAllText(m_dataFile, m_data.ToString());
            }
        }
    }
}
