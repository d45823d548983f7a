// The typed commands that stand in for the keyboard, the mouse, the Inspector and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TankMania.Run
{
    /// <summary>
    /// Parses one text command per line and turns it into simulated input or direct calls on UI
    /// components. After each action it advances the engine by frames or seconds, so the game
    /// reacts before the next command. Named finds controls among the active scene objects,
    /// matching their names or the weapon labels from Labels; Click, Hover and Set then call the
    /// matching component directly. Edit walks a dotted path by reflection through fields,
    /// properties, list indices and single-argument methods. A key taken by hold, or a right click
    /// given no duration, stays down in heldUntilNext until the next command other than show or
    /// hover.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Receives all replies and error messages; nothing here writes to the console directly.
        /// </summary>
        readonly TextWriter output;
        /// <summary>
        /// A key left down across commands; null when nothing is held.
        /// </summary>
        KeyCode? heldUntilNext;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs one command; false once the game has ended.</summary>
        public bool Run(string line)
        {
            List<string> a = Split(line);
            if (a.Count == 0) return true;
            string verb = a[0].ToLowerInvariant();
            // show and hover keep a held key down. Any other verb first releases it and runs one
            // frame, so the game sees the release before the new action.
            if (verb != "show" && verb != "hover" && heldUntilNext is KeyCode held)
            {
                Input.SetKey(held, false);
                heldUntilNext = null;
                Engine.RunFrames(1);
            }
            try
            {
                switch (verb)
                {
                    // press and mouse fall back to 0.1 seconds through Seconds; "mouse N" adds N
                    // to Mouse0, so "mouse 1" presses Mouse1.
                    case "press": Hold(Key(a[1]), Seconds(a, 2)); break;
                    // Unlike press, hold only sets the key and runs one frame; the release happens
                    // in Run when the next command arrives.
                    case "hold": heldUntilNext = Key(a[1]); Input.SetKey(Key(a[1]), true); Engine.RunFrames(1); break;
                    case "mouse": Hold(KeyCode.Mouse0 + int.Parse(a[1]), Seconds(a, 2)); break;
                    case "look": Input.MoveMouse(Number(a[1]), Number(a[2])); Engine.RunFrames(1); break;
                    case "scroll": Input.Scroll(Number(a[1])); Engine.RunFrames(1); break;
                    // Without a duration Click gets -1. A left click turns that into one frame,
                    // and a right click into a hold that lasts until the next command.
                    case "click": Click(a[1], false, a.Count > 2 ? Number(a[2]) : -1); break;
                    case "rclick": Click(a[1], true, a.Count > 2 ? Number(a[2]) : -1); break;
                    case "hover": Hover(a[1]); break;
                    case "set": Set(a[1], a[2]); break;
                    case "edit": Edit(a[1], a[2], a[3], a[4]); break;
                    case "wait": Engine.RunSeconds(Number(a[1])); break;
                    case "show": Show(); break;
                    case "quit": Application.Quit(); break;
                    default: output.WriteLine("Unknown command: " + a[0]); break;
                }
            }
            catch (ArgumentOutOfRangeException) { output.WriteLine("Missing a value: " + line); }
            catch (FormatException) { output.WriteLine("Not a number: " + line); }
            // Missing arguments show up as ArgumentOutOfRangeException from indexing the list, and
            // bad numbers or key names as FormatException. Both are reported above and the loop
            // carries on; the result turns false only once Engine.quitRequested is set.
            return !Engine.quitRequested;
        }

        /// <summary>
        /// A token is either double-quoted text, returned without its quotes and possibly holding
        /// spaces, or a run of non-space characters. For example, click "Main Menu" 2 gives [click,
        /// Main Menu, 2].
        /// </summary>
        static List<string> Split(string line) =>
            Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        /// <summary>
        /// The optional duration at index i, or 0.1 seconds when it is absent.
        /// </summary>
        static float Seconds(List<string> a, int i) => a.Count > i ? Number(a[i]) : 0.1f;

        /// <summary>
        /// The enum lookup ignores case, so "space" and "Space" both give KeyCode.Space; an unknown
        /// name throws FormatException, which Run reports.
        /// </summary>
        static KeyCode Key(string name) =>
            Enum.TryParse(name, true, out KeyCode k) ? k : throw new FormatException("No key called " + name);

        /// <summary>
        /// The key goes down, the given time passes and the key goes up, followed by one more frame
        /// so the release is processed.
        /// </summary>
        static void Hold(KeyCode key, float seconds)
        {
            Input.SetKey(key, true);
            Engine.RunSeconds(seconds);
            Input.SetKey(key, false);
            Engine.RunFrames(1);
        }

        // What a player sees written on or beside a control, besides its object's name
        static IEnumerable<string> Labels(GameObject g)
        {
            // The object name is yielded first. A weapon button adds its code and the weaponName
            // of the WeaponBasic at weaponPos in GameControl's weapon list; a child of an
            // InventoryWeapon adds that weapon's name.
            yield return g.name;
            if (g.GetComponent<WeaponButtons>() is WeaponButtons w && w.weaponCode != null)
            {
                yield return w.weaponCode;
                yield return GameControl.gc.WeaponList[w.weaponPos].GetComponent<WeaponBasic>().weaponName;
            }
            if (g.transform.parent != null && g.transform.parent.GetComponent<InventoryWeapon>() is InventoryWeapon i)
                yield return i.weaponName;
        }

        /// <summary>
        /// Only active objects count, and matching ignores case, so "main menu" finds a button
        /// named Main Menu.
        /// </summary>
        static IEnumerable<GameObject> Named(string name) =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy && Labels(g).Any(l => string.Equals(l, name, StringComparison.OrdinalIgnoreCase)));

        void Click(string name, bool right, float seconds)
        {
            // Takes the first match that is a Button or handles pointer down, so a plain text
            // object with the same name is skipped.
            GameObject target = Named(name).FirstOrDefault(g => g.GetComponent<Button>() != null || g.GetComponents<IPointerDownHandler>().Length > 0);
            if (target == null) { output.WriteLine("Nothing called " + name + " to click"); return; }
            // A left click on a Button goes through b.Click and respects interactable; a right
            // click, or a target without a Button, gets simulated pointer events instead.
            if (!right && target.GetComponent<Button>() is Button b)
            {
                if (!b.interactable) output.WriteLine(name + " can't be clicked now");
                else b.Click();
                Engine.RunFrames(1);
                return;
            }
            KeyCode key = right ? KeyCode.Mouse1 : KeyCode.Mouse0;
            var data = new PointerEventData(EventSystem.current) { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
            Input.SetKey(key, true);
            foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            // A right click with no duration leaves the button down and records it in
            // heldUntilNext, so Run lets the key go at the next command.
            if (right && seconds < 0)
            {
                heldUntilNext = key;
                Engine.RunFrames(1);
                return;
            }
            // Otherwise the key stays down for the given seconds, or for one frame time when none
            // was given, before the up handlers run.
            Engine.RunSeconds(seconds < 0 ? Engine.FrameTime : seconds);
            Input.SetKey(key, false);
            foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            Engine.RunFrames(1);
        }

        void Hover(string name)
        {
            // Only objects with pointer-enter handlers qualify, and every such handler on the
            // target receives the event.
            GameObject target = Named(name).FirstOrDefault(g => g.GetComponents<IPointerEnterHandler>().Length > 0);
            if (target == null) { output.WriteLine("Nothing called " + name + " to point at"); return; }
            foreach (IPointerEnterHandler h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(EventSystem.current));
            Engine.RunFrames(1);
        }

        void Set(string name, string value)
        {
            // A slider takes precedence over a dropdown when one object has both; a non-numeric
            // slider value throws FormatException, which Run reports.
            GameObject g = Named(name).FirstOrDefault(x => x.GetComponent<Slider>() != null || x.GetComponent<TMP_Dropdown>() != null);
            if (g == null) output.WriteLine("No slider or dropdown called " + name);
            else if (g.GetComponent<Slider>() is Slider s) s.value = Number(value);
            else
            {
                var d = g.GetComponent<TMP_Dropdown>();
                // A whole number picks a dropdown option by index. Otherwise the first option
                // whose text starts with the value, ignoring case, is chosen; an option "Hard
                // Mode" would match "hard".
                int i = int.TryParse(value, out int n) ? n : d.options.FindIndex(o => o.text.StartsWith(value, StringComparison.OrdinalIgnoreCase));
                if (i < 0) output.WriteLine(name + " has no option " + value);
                else d.value = i;
            }
            Engine.RunFrames(1);
        }

        // As the Inspector sets a field: FIELD may lead into a nested one ("tankSpawner.spawnTank")
        void Edit(string objectName, string componentName, string field, string value)
        {
            // When no active object matches by name or label, falls back to an exact-name search
            // over every object SceneObjects returns, whether active or not.
            GameObject g = Named(objectName).FirstOrDefault() ?? Engine.SceneObjects().FirstOrDefault(x => x.name == objectName);
            // Matches the component type's short name, ignoring case; if no object was found, the
            // ?. chain leaves c null and the message below is printed.
            Component c = g?.GetComponents<Component>().FirstOrDefault(x => string.Equals(x.GetType().Name, componentName, StringComparison.OrdinalIgnoreCase));
            if (c == null) { output.WriteLine("No " + componentName + " on an object called " + objectName); return; }
            // Reflection and parsing errors of these kinds are printed and end the edit before any
            // frame runs.
            try { SetPath(c, field.Split('.'), value); }
            catch (Exception e) when (e is MissingMemberException || e is FormatException || e is ArgumentException) { output.WriteLine(e.Message); return; }
            Engine.RunFrames(1);
        }

        static void SetPath(object target, string[] path, string value)
        {
            // Includes non-public members so private serialized fields can be reached, and
            // IgnoreCase so path segments need not match the member's case.
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
            Type t = target.GetType();
            // A numeric segment on an array or list indexes it. For example,
            // "wheelInfos.0.steering" on Movement reads the wheelInfos list, takes item 0 and sets
            // its steering field.
            if (target is System.Collections.IList list && int.TryParse(path[0], out int i))
            {
                // The element type comes from the array or from the list's first generic argument,
                // and is used only to parse a final value.
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (path.Length > 1) SetPath(list[i], path.Skip(1).ToArray(), value);
                else list[i] = Parse(item, value);
                return;
            }
            FieldInfo f = t.GetField(path[0], all);
            PropertyInfo p = f == null ? t.GetProperty(path[0], all) : null;
            // A method with one parameter is tried only as the last segment and only when no field
            // or property has that name; it is called with the value parsed to its parameter type.
            MethodInfo m = f == null && p == null && path.Length == 1 ? t.GetMethods().FirstOrDefault(x => string.Equals(x.Name, path[0], StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length == 1) : null;
            if (m != null)
            {
                m.Invoke(target, new[] { Parse(m.GetParameters()[0].ParameterType, value) });
                return;
            }
            if (f == null && p == null) throw new MissingMemberException(t.Name + " has no field " + path[0]);
            Type type = f?.FieldType ?? p.PropertyType;
            object v;
            if (path.Length > 1)
            {
                // For a nested path the current value is read, updated recursively and then
                // written back below; the write-back is what makes changes inside struct values
                // such as Vector3 stick.
                v = f != null ? f.GetValue(target) : p.GetValue(target);
                SetPath(v, path.Skip(1).ToArray(), value);
            }
            else v = Parse(type, value);
            if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
        }

        static object Parse(Type type, string s)
        {
            // A Vector3 takes comma-separated numbers in the invariant culture, such as
            // "0,1.5,-2".
            if (type == typeof(Vector3))
            {
                float[] n = s.Split(',').Select(Number).ToArray();
                return new Vector3(n[0], n[1], n[2]);
            }
            // Enum and bool names ignore case; everything else goes through Convert.ChangeType
            // with the invariant culture, so "2.5" parses the same on any locale.
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Strips rich-text tags and turns line breaks into " / ", so each text prints on one line:
        /// "&lt;b&gt;Play&lt;/b&gt;\nNow" becomes "Play / Now".
        /// </summary>
        static string Plain(string text) => Regex.Replace(text, "<[^>]+>", "").Replace("\n", " / ");

        /// <summary>
        /// Prints enabled, non-blank texts, slider values and dropdowns of the active objects, then
        /// the state of units named Tank, Turret or Target, every health dispenser and every crate.
        /// </summary>
        public void Show()
        {
            output.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
            foreach (GameObject g in Engine.SceneObjects().Where(x => x.activeInHierarchy))
            {
                foreach (TMP_Text t in g.GetComponents<TMP_Text>())
                    if (t.enabled && !string.IsNullOrWhiteSpace(t.text)) output.WriteLine("  [" + g.name + "] " + Plain(t.text));
                if (g.GetComponent<Slider>() is Slider s) output.WriteLine("  [" + g.name + "] slider " + s.value.ToString(CultureInfo.InvariantCulture));
                if (g.GetComponent<TMP_Dropdown>() is TMP_Dropdown d) output.WriteLine("  [" + g.name + "] " + d.captionText);
            }
            // Units are picked by exact object name, and FindObjectsOfType returns only active
            // objects.
            foreach (Initialization u in Object.FindObjectsOfType<Initialization>().Where(u => u.name == "Tank" || u.name == "Turret" || u.name == "Target"))
                output.WriteLine("  " + u.name + (u.isPlayer ? " (player)" : "") + (u.isFriendly ? " friendly" : " enemy") + " health " + u.healthCurrent + "/" + u.healthMax
                    + " armor " + u.armor + (u.isDead ? " dead" : "") + " at " + u.transform.position);
            // healthPool is cast to int for display, so a pool of 12.7 prints as 12.
            foreach (DispenserHandler d in Object.FindObjectsOfType<DispenserHandler>())
                output.WriteLine("  Health Dispenser" + (d.isFriendly ? " friendly" : " enemy") + " health " + d.healthCurrent + "/" + d.healthMax
                    + " pool " + (int)d.healthPool + "/" + d.maxHealthPool + (d.isDead ? " dead" : "") + " at " + d.transform.position);
            foreach (CrateHandler c in Object.FindObjectsOfType<CrateHandler>())
                output.WriteLine("  " + c.name + " at " + c.transform.position);
        }
    }
}
