// Stand-in for the Android host app (Java class com.meltadex.game.pgdd.UnityBridge) with the
// game's server, ads and login behind it. It is not rebuilt: it answers from a replies file
// (stubs/replies.json) and prints every call it gets as one line, "host: NAME ARGS".
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.meltadex.game.pgdd
{
    /// <summary>
    /// Replies file: one JSON object. postMessage is answered by key: route_path for requestNet
    /// (page N > 1 of a paged route by "route?page=N"), else action_name; taskJump by "taskJump".
    /// The answer reaches the game one frame later as SendMessage("OnMessageReceive", json) to the
    /// object named "MySentManager"; a value {"error":"text"} is sent as an error, a missing key as
    /// the error "no reply for KEY". A synchronous call returns the value of its own name; other
    /// calls (ads, toasts, logs) are only printed.
    /// </summary>
    public static class UnityBridge
    {
        static JObject replies = new JObject();
        /// <summary>Host pages shown over the game: it loses focus and gets it back when the page is closed.</summary>
        static readonly string[] pages = { "showRewardTaskList", "showCbdTaskList", "showXianWan" };

        internal static void Load(string path) => replies = JObject.Parse(File.ReadAllText(path));
        internal static void Reply(string key, string json) => replies[key] = JToken.Parse(json);
        internal static void Reset() => replies = new JObject();

        /// <summary>What AndroidJavaClass.CallStatic reaches.</summary>
        public static object Call(string method, Type returnType, object[] args)
        {
            if (method == "postMessage" || method == "taskJump")
            {
                var msg = JObject.Parse((string)args[0]);
                string handler = (string)msg["handler"];
                msg.Remove("handler");
                string key = method == "taskJump" ? method
                    : (string)msg["action_name"] == "requestNet" ? (string)msg["route_path"] : (string)msg["action_name"];
                var data = method == "taskJump" ? msg : msg["params_data"];
                Print(key, data?.ToString(Formatting.None));
                int page = data is JObject o && o["page"] != null ? (int)o["page"] : 1;
                if (page > 1) key += "?page=" + page;
                var value = replies[key];
                var answer = new JObject { ["handler"] = handler };
                if (value == null) answer["error"] = "no reply for " + key;
                else if (value is JObject e && e.Count == 1 && e["error"] != null) answer["error"] = e["error"];
                else answer["data"] = value.DeepClone();
                Engine.Later(() => Deliver(answer.ToString(Formatting.None)));
                return null;
            }
            Print(method, string.Join(" ", args.Select(a => a ?? "null")));
            if (pages.Contains(method)) Engine.Later(() => { Engine.Focus(false); Engine.Focus(true); });
            if (returnType == typeof(void)) return null;
            var v = replies[method];
            if (v == null)
            {
                Debug.LogError("host: no reply for " + method);
                return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
            }
            return returnType == typeof(string) && v.Type != JTokenType.String ? v.ToString(Formatting.None) : v.ToObject(returnType);
        }

        static void Print(string name, string args)
        {
            var line = ("host: " + name + " " + args).TrimEnd();
            Console.WriteLine(line);
            Player.HostLines.Add(line);
        }

        static void Deliver(string json)
        {
            var target = Engine.roots.SelectMany(r => Engine.All(r.transform)).Select(t => t.gameObject)
                .FirstOrDefault(go => go.name == "MySentManager" && go.activeInHierarchy);
            if (target == null) Debug.LogError("host: no MySentManager for " + json);
            else target.SendMessage("OnMessageReceive", json);
        }
    }
}
