// The start: stands in for the Android app launching Unity's player. It loads the host's replies,
// creates the scene root (GameMain does the rest), runs the frame loop and reads typed commands;
// tests drive the same calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using com.meltadex.game.pgdd;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Scene table (scene rule 4, stubs/UnityEngine/Engine.cs): what the scene held that rules 1-3 cannot give.
    /// Key: a path under the root, or Type.field. Value: "Type" it carries; "N [Type]" N children
    /// (each carrying Type) or an array of N; "=a.b.0" the component's own field path (or a child's name).
    /// </summary>
    static readonly Dictionary<string, string> scene = new Dictionary<string, string>
    {
        ["mainCanvas/MainUIGroup/WithdrawUI"] = "CashUI",                // GameCtrl.cs:212 the my-info page
        ["CashUI.objCashLow"] = "ContentCashLow",                         // ContentCashLow.cs: the coin tier page
        ["CashUI.objCashHigh"] = "ContentCashHigh",                       // ContentCashHigh.cs: the check-in tier page
        ["CashRecordUI.prefabRecordItem"] = "CashRecordItem",             // CashRecordUI.cs:46
        ["GoldRecordUI.prefabRecordItem"] = "GoldRecordItem",             // GoldRecordUI.cs:20
        ["InviteRecordUI.prefabRecordItem"] = "InviteRecordItem",         // InviteRecordUI.cs:98
        ["PadSignIn.objSignInList"] = "7 SignInItem",                     // PadSignIn.cs:17 a week of slots
        ["DetailsPad.objFrendsInfoPad"] = "6 FrendsInfo",                 // DetailsPad.cs:26 friend slots
        ["NOS.objLeftTrees"] = "16",                                      // NOS.cs:99 treeCount children
        ["NOS.objRightTrees"] = "16",                                     // NOS.cs:100
        ["MyToggleGroup.myToggleArray"] = "2",                            // MyToggleGroup.cs: a two-way switch
        ["AppleCollectUI.sellToggle"] = "=toggleGroup.myToggleArray.0",   // AppleCollectUI.cs:191 the group's toggles
        ["AppleCollectUI.caskToggle"] = "=toggleGroup.myToggleArray.1",   // AppleCollectUI.cs:196
        ["AccelerateSunUI.ripeNowPalyerImage"] = "=ripeNowBtn.playImage",  // AccelerateSunUI.cs:283 the play icon is the button's child
        ["ToastUI.toast"] = "=gameObject",                                // ToastUI.cs:61 the toast closes itself
        ["ContentCashLow.objCashPad"] = "PadCashLow",                     // ContentCashLow.cs:82 the coin tiers
        ["ContentCashHigh.objCashPad"] = "PadCashHigh",                   // ContentCashHigh.cs:80 the check-in tiers
        ["ContentCashLow.objUserInfoPad"] = "PadUserInfo",                // ContentCashLow.cs:49-51 the coins, cash and rate
        ["ContentCashHigh.objUserInfoPad"] = "PadUserInfo",               // ContentCashHigh.cs:56 the cash
        ["ContentCashHigh.objClockInPad"] = "PadClockIn",                 // ContentCashHigh.cs:57 the check-in days
        ["TabHead.btnTabs"] = "2",                                        // DetailsPad.cs:78-86 two friend levels
    };

    static GameObject root;
    static List<(FieldInfo field, object value, object[] items)> statics;

    /// <summary>Every "host: NAME ARGS" line since Load.</summary>
    public static List<string> HostLines { get; } = new List<string>();

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Load(args.Length > 0 ? args[0] : "stubs/replies.json");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Console.Write(Run(line));
    }

    /// <summary>Loads the replies, creates the scene root "GameMain" and runs one frame.</summary>
    public static void Load(string repliesPath)
    {
        if (statics == null) Snapshot();
        Engine.table = scene;
        UnityBridge.Load(repliesPath);
        HostLines.Clear();
        root = new GameObject("GameMain");
        root.AddComponent<GameMain>();
        Engine.Frame();
    }

    /// <summary>A fresh app start: no objects, time 0, no tweens, no PlayerPrefs, no replies, the game's statics as at start.</summary>
    public static void Reset()
    {
        Engine.Reset();
        LeanTween.Reset();
        PlayerPrefs.Reset();
        UnityBridge.Reset();
        HostLines.Clear();
        root = null;
        if (statics == null) { Snapshot(); return; }
        foreach (var (f, v, items) in statics)
        {
            if (!f.IsInitOnly) f.SetValue(null, v);
            if (items == null) continue;
            if (v is Array a) items.CopyTo(a, 0);
            else if (v is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in items) d[e.Key] = e.Value; }
            else if (v is IList l) { l.Clear(); foreach (var x in items) l.Add(x); }
        }
    }

    /// <summary>The game's static fields (and collection contents) after their class constructors ran.</summary>
    static void Snapshot()
    {
        statics = new List<(FieldInfo, object, object[])>();
        var own = new[] { typeof(Player), typeof(UnityBridge), typeof(LeanTween) };
        foreach (var t in typeof(Player).Assembly.GetTypes())
        {
            if (t.Namespace?.StartsWith("UnityEngine") == true || own.Contains(t) || t.ContainsGenericParameters) continue;
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral) continue;
                var v = f.GetValue(null);
                object[] items = v is IList l ? l.Cast<object>().ToArray() : null;
                if (v is IDictionary d)
                {
                    var list = new List<object>();
                    for (var e = d.GetEnumerator(); e.MoveNext();) list.Add(e.Entry);
                    items = list.ToArray();
                }
                statics.Add((f, v, items));
            }
        }
    }

    public static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 30); i > 0; i--) Engine.Frame();
    }

    public static void Reply(string key, string json) => UnityBridge.Reply(key, json);

    /// <summary>
    /// The object at PATH ('/' separated from the root; a first name of another root object starts
    /// there; "name#2" is the third child of that name). Never creates.
    /// </summary>
    static GameObject Lookup(string path)
    {
        var segs = path.Trim('/').Split('/');
        var t = root == null || root.destroyed ? null : Child(root.transform, segs[0]);
        if (t == null) t = Engine.roots.Select(r => r.transform).FirstOrDefault(r => r.gameObject.name == segs[0]);
        foreach (var seg in segs.Skip(1))
            if (t != null) t = Child(t, seg);
        return t?.gameObject;
    }

    static Transform Child(Transform t, string seg)
    {
        int h = seg.LastIndexOf('#'), k = 0;
        if (h > 0 && int.TryParse(seg.Substring(h + 1), out k)) seg = seg.Substring(0, h);
        return t.children.Where(c => c.gameObject.name == seg).ElementAtOrDefault(k);
    }

    /// <summary>A tap: the Button's onClick, or the pointer handlers, of the object or its nearest ancestor having one. Null when done.</summary>
    public static string Tap(string path)
    {
        var go = Lookup(path);
        if (go == null) return "no object at " + path;
        if (!go.activeInHierarchy) return path + " is not active";
        for (var t = go.transform; t != null; t = t.parent)
        {
            var target = t.gameObject;
            if (target.comps.OfType<Button>().FirstOrDefault() is Button button)
            {
                if (!button.enabled || !button.interactable) return path + ": the button is not interactable";
                Engine.Guard(button.onClick.Invoke);
                return null;
            }
            if (target.comps.Any(c => c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler))
            {
                var data = new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
                return null;
            }
        }
        return "nothing to tap at " + path;
    }

    /// <summary>Calls the public method on the scene's component of that type (or a static one). Null when done.</summary>
    public static string Call(string typeDotMethod, params string[] args)
    {
        int dot = typeDotMethod.LastIndexOf('.');
        if (dot < 0) return "usage: call Type.Method [ARG...]";
        string typeName = typeDotMethod.Substring(0, dot), name = typeDotMethod.Substring(dot + 1);
        var type = typeof(Player).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
        if (type == null) return "no type " + typeName;
        var m = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).FirstOrDefault(x =>
            x.Name == name && args.Length <= x.GetParameters().Length && args.Length >= x.GetParameters().Count(p => !p.IsOptional));
        if (m == null) return "no method " + typeDotMethod + " taking " + args.Length + " arguments";
        object target = null;
        if (!m.IsStatic)
        {
            var found = Engine.roots.SelectMany(r => Engine.All(r.transform)).SelectMany(t => t.gameObject.comps)
                .Where(c => type.IsInstanceOfType(c)).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
            if (found.Count == 0) return "no " + typeName + " in the scene";
            target = found[0];
        }
        var ps = m.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            try { values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue; }
            catch (Exception) { return "cannot pass '" + args[i] + "' as " + ps[i].ParameterType.Name; }
        }
        try { m.Invoke(target, values); }
        catch (TargetInvocationException e) { Engine.Print(e); return "exception: " + e.InnerException.Message; }
        return null;
    }

    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        return t.GetConstructor(new[] { typeof(string) }).Invoke(new object[] { s });
    }

    /// <summary>The active objects under PATH (all roots without one), one a line, indented by depth.</summary>
    public static string Show(string path = null)
    {
        var sb = new StringBuilder();
        if (path == null) foreach (var r in Engine.roots.ToList()) Show(r, 0, sb);
        else if (Lookup(path) is GameObject go) Show(go, 0, sb);
        else return "no object at " + path + "\n";
        return sb.ToString();
    }

    static void Show(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(go.name);
        foreach (var c in go.comps)
        {
            if (c is Text text) sb.Append(" \"").Append(text.text?.Replace("\n", "\\n")).Append('"');
            else if (c is Image image && image.sprite != null) sb.Append(" (").Append(image.sprite.name).Append(')');
            else if (c is Button b) sb.Append(b.enabled && b.interactable ? " [button]" : " [button off]");
        }
        sb.Append('\n');
        foreach (var t in go.transform.children.ToList()) Show(t.gameObject, depth + 1, sb);
    }

    /// <summary>The text of the Text at PATH (null when none).</summary>
    public static string Text(string path) => Lookup(path)?.comps.OfType<Text>().FirstOrDefault()?.text;

    /// <summary>One typed command; returns what it printed (host lines included).</summary>
    public static string Run(string commandLine)
    {
        var words = Regex.Matches(commandLine, "\"([^\"]*)\"|(\\S+)").Select(x => x.Groups[1].Success ? x.Groups[1].Value : x.Value).ToList();
        if (words.Count == 0) return "";
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            string said = null;
            switch (words[0])
            {
                case "tap" when words.Count == 2: said = Tap(words[1]); break;
                case "call" when words.Count >= 2: said = Call(words[1], words.Skip(2).ToArray()); break;
                case "wait" when words.Count == 2: Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "show" when words.Count <= 2: output.Write(Show(words.Count == 2 ? words[1] : null)); break;
                case "reply" when words.Count >= 3:
                    Reply(words[1], Regex.Match(commandLine, @"^\s*reply\s+\S+\s+(.*)$").Groups[1].Value); break;
                default: said = "commands: tap PATH | call Type.Method [ARG...] | wait SECONDS | show [PATH] | reply KEY JSON | quit"; break;
            }
            if (said != null) output.WriteLine(said);
        }
        catch (Exception e) { output.WriteLine(e.Message); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }
}
