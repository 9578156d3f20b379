// Stand-in for the device's screen, mouse and keyboard: the player reads one console command a line
// from standard input while frames keep running (click, rightclick, hold, type, key, wait, show,
// scene, pause, resume, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        static readonly Queue<string> s_Commands = new Queue<string>();
        static bool s_InputEnded;
        static float s_BusyUntil;
        static Action s_AfterBusy;

        /// <summary>Ends a hold whose time is up, for frames run outside the console loop (tests).</summary>
        internal static void ReleaseHold()
        {
            if (s_AfterBusy == null || Time.realtimeSinceStartup < s_BusyUntil) return;
            var after = s_AfterBusy;
            s_AfterBusy = null;
            after();
        }

        /// <summary>Loads the first scene and runs frames, reading console commands, until quit or end of input.</summary>
        public static void Run()
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = System.Console.ReadLine()) != null) lock (s_Commands) s_Commands.Enqueue(line);
                lock (s_Commands) s_InputEnded = true;
            }) { IsBackground = true };
            reader.Start();
            Start();
            while (Running)
            {
                if (Time.realtimeSinceStartup >= s_BusyUntil)
                {
                    var after = s_AfterBusy;
                    s_AfterBusy = null;
                    after?.Invoke();
                    string command = null;
                    lock (s_Commands)
                    {
                        if (s_Commands.Count > 0) command = s_Commands.Dequeue();
                        else if (s_InputEnded && after == null) { Quit(); break; }
                    }
                    if (command != null) Execute(command);
                }
                if (!Running) break;
                Frame();
                Thread.Sleep(FrameSleep());
            }
        }

        /// <summary>Runs one console command.</summary>
        public static void Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "click": Click(arg, PointerEventData.InputButton.Left); break;
                case "rightclick": Click(arg, PointerEventData.InputButton.Right); break;
                case "hold":
                {
                    int split = arg.LastIndexOf(' ');
                    var go = split > 0 ? Target(arg.Substring(0, split)) : null;
                    if (go == null) break;
                    var data = PointerDown(go, PointerEventData.InputButton.Left);
                    s_BusyUntil = Time.realtimeSinceStartup + float.Parse(arg.Substring(split + 1), CultureInfo.InvariantCulture);
                    s_AfterBusy = () => PointerUp(go, data);
                    break;
                }
                case "type":
                {
                    var found = FindInput(arg, out string text);
                    if (found == null) System.Console.WriteLine("no input field: " + arg);
                    else { found.ClearTyped(); found.Type(text); }
                    break;
                }
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode key)) Input.PressKey(key);
                    else System.Console.WriteLine("no such key: " + arg);
                    break;
                case "wait": s_BusyUntil = Time.realtimeSinceStartup + float.Parse(arg, CultureInfo.InvariantCulture); break;
                case "show": System.Console.Write(Show(arg)); break;
                case "scene": System.Console.WriteLine(SceneName(s_ActiveScene)); break;
                case "pause": Pause(true); break;
                case "resume": Pause(false); break;
                case "quit": Quit(); break;
                default: System.Console.WriteLine("unknown command: " + parts[0]); break;
            }
        }

        static GameObject Target(string path)
        {
            var go = Find(path);
            if (go == null) System.Console.WriteLine("not found: " + path);
            return go;
        }

        // The longest leading part of ARG that names an active input field; the rest is the text.
        static TMP_InputField FindInput(string arg, out string text)
        {
            var words = arg.Split(' ');
            for (int n = words.Length; n >= 1; n--)
            {
                var go = Find(string.Join(" ", words.Take(n)));
                var field = go != null ? go.GetComponent<TMP_InputField>() : null;
                if (field == null) continue;
                text = string.Join(" ", words.Skip(n));
                return field;
            }
            text = "";
            return null;
        }

        // The pointer stays over what it last clicked or held until a later command targets another object.
        static PointerEventData PointerDown(GameObject go, PointerEventData.InputButton button)
        {
            var over = EventSystem.pointerObject;
            var data = new PointerEventData(EventSystem.current) { button = button, pointerEnter = go, pointerPress = go, rawPointerPress = go, eligibleForClick = true };
            if (over != go)
            {
                if (!IsNull(over)) ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(over, new PointerEventData(EventSystem.current) { pointerEnter = over }, (h, d) => h.OnPointerExit((PointerEventData)d));
                EventSystem.pointerObject = go;
                ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(go, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            }
            ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            return data;
        }

        static void PointerUp(GameObject go, PointerEventData data)
        {
            ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            if (!IsNull(go) && go.activeInHierarchy)
                ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick((PointerEventData)d));
        }

        static bool IsNull(Object o) => Object.IsNull(o);

        static void Click(string path, PointerEventData.InputButton button)
        {
            var go = Target(path);
            if (go == null) return;
            PointerUp(go, PointerDown(go, button));
        }

        /// <summary>The active objects under PATH, or the whole scene, as an indented tree with what each shows.</summary>
        public static string Show(string path = "")
        {
            var sb = new StringBuilder();
            var roots = string.IsNullOrEmpty(path) ? RootObjects().Where(g => g.activeInHierarchy) : new[] { Find(path) }.Where(g => g != null);
            foreach (var root in roots) ShowTree(root.transform, 0, sb);
            if (sb.Length == 0) sb.AppendLine("nothing active at " + path);
            return sb.ToString();
        }

        static void ShowTree(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            if (!go.activeSelf) return;
            sb.Append(' ', depth * 2).Append(go.name).Append(Describe(go)).AppendLine();
            foreach (Transform child in t) ShowTree(child, depth + 1, sb);
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (var c in go.m_Components)
            {
                if (c.m_Destroyed || (c is Behaviour b && !b.enabled)) continue;
                switch (c)
                {
                    case TMP_InputField f: sb.Append(" input=\"").Append(f.DisplayText).Append('"'); if (!f.IsInteractable()) sb.Append(" [not interactable]"); break;
                    case TMP_Text tt: if (tt.text.Length > 0) sb.Append(" \"").Append(tt.text).Append('"'); break;
                    case Text ut: if (ut.text.Length > 0) sb.Append(" \"").Append(ut.text).Append('"'); break;
                    case Toggle tg: sb.Append(tg.isOn ? " [on]" : " [off]"); if (!tg.IsInteractable()) sb.Append(" [not interactable]"); break;
                    case Slider sl: sb.Append(" value=").Append(sl.value.ToString(CultureInfo.InvariantCulture)); break;
                    case Spine.Unity.SkeletonGraphic sg: if (sg.AnimationState.GetCurrent(0) != null) sb.Append(" anim=").Append(sg.AnimationState.GetCurrent(0).Animation.Name); break;
                    case Selectable s: if (!s.IsInteractable()) sb.Append(" [not interactable]"); break;
                    case RawImage ri: if (ri.texture != null) sb.Append(" texture=").Append(ri.texture.width).Append('x').Append(ri.texture.height); break;
                    case Image im:
                        if (im.sprite != null) sb.Append(" (").Append(im.sprite.name).Append(')');
                        if (im.type == Image.Type.Filled || im.fillAmount < 1f) sb.Append(" fill=").Append(im.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                        if (im.color.a < 1f) sb.Append(" alpha=").Append(im.color.a.ToString("0.##", CultureInfo.InvariantCulture));
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
