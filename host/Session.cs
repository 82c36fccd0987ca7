// One run of the game: the frame loop paced by the wall clock and the standard-input commands
// (wait, call, click, type, slide, touch, pause, screen, #).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Boot must run first because it starts the clock. Until then Elapsed stays at zero, so Wait
    /// with a positive time would never return.
    /// </summary>
    public class Session
    {
        const float FrameTime = 1f / 60f;
        readonly TextWriter output;
        readonly Stopwatch clock = new Stopwatch();
        /// <summary>
        /// Wall-clock second at which the next frame may run. It carries over between Wait calls,
        /// so pacing continues across commands.
        /// </summary>
        double frameDue;

        public Session(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Builds the splash scene with the persistent objects.</summary>
        public void Boot()
        {
            Engine.Reset();
            Engine.Log = message => output.WriteLine(message);
            Screen.SetResolution(1920, 1080, true);
            Scenes.Register();
            Engine.StartScene(Scenes.Splash);
            clock.Start();
        }

        /// <summary>Runs frames for the given seconds of wall clock, 60 a second.</summary>
        public void Wait(double seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (now < frameDue)
                {
                    // Sleeps until the next frame is due or the wait ends, whichever comes sooner;
                    // Max keeps the span from going negative.
                    Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, Math.Min(frameDue - now, end - now))));
                    continue;
                }
                // A late frame resets the schedule to now instead of replaying missed slots. With
                // frameDue at 1.0 and now at 1.5, this frame and one more run at once, and then
                // frames resume every 1/60 s.
                frameDue = Math.Max(frameDue + FrameTime, now);
                // The engine always gets exactly 1/60 s per frame, however much wall time has
                // passed.
                Engine.Frame(FrameTime);
            }
        }

        public void Quit()
        {
            // Flush comes after Quit so anything logged while quitting reaches the output.
            Engine.Quit();
            output.Flush();
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            // Missing arguments raise an index error, and parse failures raise their own errors;
            // the catch below reports both.
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (parts[0])
                {
                    case "wait":
                        Wait(double.Parse(parts[1], CultureInfo.InvariantCulture));
                        break;
                    case "call":
                        var dot = parts[1].LastIndexOf('.');
                        var (type, index) = Indexed(parts[1].Substring(0, dot));
                        string method = parts[1].Substring(dot + 1);
                        var args = parts.Skip(2).ToArray();
                        if (index < 0) Engine.CallOnActive(type, method, args);
                        else Engine.Call(Nth(index, c => Engine.NamedLike(c.GetType(), type), type), method, args);
                        break;
                    case "click":
                        Find<Button>(parts[1]).Press();
                        break;
                    case "type":
                        // The text is everything after the key, which is searched for from
                        // position 4 so the word type itself is skipped. Inner spaces survive and
                        // only the ends are trimmed, so type name  Ab c sets Ab c.
                        Find<InputField>(parts[1]).text = line.Substring(line.IndexOf(parts[1], 4) + parts[1].Length).Trim();
                        break;
                    case "slide":
                        Find<Slider>(parts[1]).value = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        break;
                    case "touch":
                        // Any phase word other than began or moved counts as Ended.
                        var phase = parts[1] == "began" ? TouchPhase.Began : parts[1] == "moved" ? TouchPhase.Moved : TouchPhase.Ended;
                        Input.FeedTouch(phase, float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
                        break;
                    case "pause":
                        Engine.ApplicationPause(parts[1] == "on");
                        break;
                    case "screen":
                        output.Write(Screenshot());
                        break;
                    default:
                        output.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                // An inner exception is reported in place of its wrapper, so a failure inside an
                // invoked method shows its own message.
                output.WriteLine("command failed: " + line + ": " + (e.InnerException ?? e).Message);
            }
        }

        /// <summary>NAME: the last made active T on an object of that name; NAME@N: the N-th (from 0) that `screen` lists.</summary>
        static T Find<T>(string key) where T : Component
        {
            var (name, index) = Indexed(key);
            // With @N, the match is counted among shown objects in screen order; without it, the
            // last active match from FindObjectsOfType is used.
            if (index >= 0) return (T)Nth(index, c => c is T && c.gameObject.name == name, typeof(T).Name + " named " + name);
            var found = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.name == name && c.gameObject.activeInHierarchy);
            if (found == null) throw new InvalidOperationException("no active " + typeof(T).Name + " named " + name);
            return found;
        }

        static (string, int) Indexed(string key)
        {
            var at = key.LastIndexOf('@');
            // LastIndexOf lets a name contain @ itself: a@b@2 gives a@b and 2. A key with no @
            // gives index -1, and a non-number after @ throws.
            return at < 0 ? (key, -1) : (key.Substring(0, at), int.Parse(key.Substring(at + 1), CultureInfo.InvariantCulture));
        }

        /// <summary>The index-th of the components that fit, on the objects in the order `screen` lists them.</summary>
        static Component Nth(int index, Func<Component, bool> fits, string what)
        {
            // Components are walked object by object in screen order; an index past the end yields
            // null and the error below.
            var found = Listed(Engine.Roots.Select(r => r.transform)).SelectMany(t => t.GetComponents<Component>()).Where(fits).ElementAtOrDefault(index);
            if (found == null) throw new InvalidOperationException("no active " + what + " @" + index);
            return found;
        }

        static IEnumerable<Transform> Listed(IEnumerable<Transform> transforms) =>
            transforms.Where(Shown).SelectMany(t => new[] { t }.Concat(Listed(Enumerable.Range(0, t.childCount).Select(t.GetChild))));

        /// <summary>Active, not hidden, and not scaled to nothing.</summary>
        static bool Shown(Transform t) =>
            t.gameObject.activeSelf && (t.gameObject.hideFlags & HideFlags.HideInHierarchy) == 0 && t.localScale.x != 0 && t.localScale.y != 0;

        /// <summary>The text view of the screen: the objects seen, each Text's content, each Image's sprite and fill,
        /// where each object of the game world stands, and each Animator's state and pending triggers.</summary>
        public static string Screenshot()
        {
            var text = new StringBuilder();
            text.AppendLine("== screen: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (var root in Engine.Roots)
            {
                Describe(root.transform, 0, text);
            }
            text.AppendLine("== end of screen");
            return text.ToString();
        }

        static void Describe(Transform transform, int depth, StringBuilder text)
        {
            var go = transform.gameObject;
            if (!Shown(transform)) return;
            text.Append(new string(' ', depth * 2)).Append(go.name);
            var names = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToArray();
            if (names.Length > 0) text.Append(" [").Append(string.Join(", ", names)).Append(']');
            var label = go.GetComponent<Text>();
            // Newlines are escaped so each object stays on one line of the screen text.
            if (label != null && !string.IsNullOrEmpty(label.text)) text.Append(" text=\"").Append(label.text.Replace("\n", "\\n")).Append('"');
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) text.Append(" sprite=").Append(image.sprite.name);
            var inv = CultureInfo.InvariantCulture;
            // Image fill is printed only below 1, while a material's _FillAmount is always
            // printed, clamped to 0..1.
            if (image != null && image.fillAmount < 1) text.Append(" fill=").Append(image.fillAmount.ToString("0.00", inv));
            var drawn = go.GetComponent<Renderer>();
            if (drawn != null && drawn.sharedMaterial.HasProperty("_FillAmount"))
                text.Append(" fill=").Append(Mathf.Clamp01(drawn.sharedMaterial.GetFloat("_FillAmount")).ToString("0.00", inv));
            // Position is given only for world objects: those with a 2D collider, a 2D rigidbody
            // or a sprite renderer.
            if (go.GetComponent<Collider2D>() != null || go.GetComponent<Rigidbody2D>() != null || go.GetComponent<SpriteRenderer>() != null)
                text.Append(string.Format(inv, " pos=({0:0.0}, {1:0.0})", transform.position.x, transform.position.y));
            var animator = go.GetComponent<Animator>();
            var state = animator != null ? animator.GetCurrentStateName(0) : null;
            if (state != null)
            {
                text.Append(" state=").Append(state).Append('@').Append(animator.GetCurrentAnimatorStateInfo(0).normalizedTime.ToString("0.00", inv));
                var triggers = animator.GetSetTriggers();
                if (triggers.Length > 0)
                    text.Append(" triggers=").Append(string.Join(",", triggers.Select(t => t + "(" + animator.GetTriggerAge(t).ToString("0.0", inv) + "s)")));
            }
            text.AppendLine();
            for (int i = 0; i < transform.childCount; i++)
            {
                Describe(transform.GetChild(i), depth + 1, text);
            }
        }
    }
}
