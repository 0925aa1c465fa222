// Stand-in for the Unity player's input and screen: the text commands of the headless player (show, click, tap, drag, type, key, scroll, wait, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Commands
    {
        private sealed class CommandError : Exception { public CommandError(string message) : base(message) { } }

        internal static string Execute(string line)
        {
            var output = new StringBuilder();
            line = line.Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "show": Show(rest, output); break;
                    case "click": Click(Find(rest)); break;
                    case "tap": Tap(Find(rest)); break;
                    case "drag": Drag(rest); break;
                    case "type": Type(rest); break;
                    case "key": Key(rest); break;
                    case "scroll": Input.Scroll(new Vector2(0, Number(rest))); HeadlessPlayer.Step(); break;
                    case "wait": HeadlessPlayer.RunFor(Number(rest)); break;
                    case "quit": Application.Quit(); break;
                    default: throw new CommandError($"unknown command: {verb}");
                }
            }
            catch (CommandError e) { output.AppendLine(e.Message); }
            catch (Exception e) { output.AppendLine($"{verb} failed: {e.Message}"); }
            finally { EventSystem.pointerOverUI = false; EventSystem.pointerTarget = null; }
            return output.ToString();
        }

        private static float Number(string s) =>
            float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : throw new CommandError($"not a number: {s}");

        // A path: names from a scene root joined by '/'; "(Clone)" may be left out; name[n] is the n-th active match.
        internal static GameObject Find(string path, bool quiet = false)
        {
            if (string.IsNullOrWhiteSpace(path)) return quiet ? null : throw new CommandError("no path given");
            IEnumerable<GameObject> candidates = HeadlessPlayer.SceneRoots;
            GameObject found = null;
            foreach (var segment in path.Split('/'))
            {
                var m = Regex.Match(segment, @"^(.*)\[(\d+)\]$");
                var name = m.Success ? m.Groups[1].Value : segment;
                var index = m.Success ? int.Parse(m.Groups[2].Value) : 0;
                found = candidates.Where(g => g != null && g.activeSelf && (g.name == name || g.name == name + "(Clone)")).ElementAtOrDefault(index);
                if (found == null) return quiet ? null : throw new CommandError($"no active object at {path}");
                candidates = found.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
            }
            return found.activeInHierarchy ? found : quiet ? null : throw new CommandError($"no active object at {path}");
        }

        private static void Show(string path, StringBuilder output)
        {
            var roots = path.Length == 0 ? HeadlessPlayer.SceneRoots.Where(r => r != null && r.activeSelf) : new[] { Find(path) };
            foreach (var root in roots) Print(root, 0, output);
        }

        private static void Print(GameObject go, int depth, StringBuilder output)
        {
            output.Append(' ', depth * 2).Append(go.name);
            foreach (var c in go.GetComponents<Behaviour>())
            {
                if (c == null || !c.enabled) continue;
                switch (c)
                {
                    case TMP_Text t: output.Append($" \"{Escape(t.text)}\""); break;
                    case Text t: output.Append($" \"{Escape(t.text)}\""); break;
                    case Button b: output.Append(b.IsInteractable() ? " [button]" : " [button off]"); break;
                    case Toggle t: output.Append(t.isOn ? " [on]" : " [off]"); break;
                    case TMP_InputField f: output.Append($" [input \"{Escape(f.text)}\"]"); break;
                    case Image i when i.mainTexture != null: output.Append($" [image {i.mainTexture.width}x{i.mainTexture.height}]"); break;
                    case RawImage i when i.texture != null: output.Append($" [image {i.texture.width}x{i.texture.height}]"); break;
                }
            }
            output.Append('\n');
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Print(child.gameObject, depth + 1, output);
        }

        private static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "");

        // UI objects sit in screen pixels under their canvas; world objects are projected by the main camera.
        private static Vector2 ScreenPoint(GameObject go, out bool ui)
        {
            var canvas = go.GetComponentInParent<Canvas>();
            ui = canvas != null;
            if (ui && canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay) return go.transform.position;
            var camera = ui && canvas.rootCanvas.worldCamera != null ? canvas.rootCanvas.worldCamera : Camera.main;
            return camera != null ? (Vector2)camera.WorldToScreenPoint(go.transform.position) : new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        /// <summary>
        /// Events go straight to the given target with a hand-built raycast result, while Unity's
        /// input modules deliver pointer events only to the topmost object an EventSystem raycast
        /// hits, so a covered object, or a graphic with raycastTarget off, would not receive them
        /// there.
        /// </summary>
        private static PointerEventData Pointer(GameObject target, Vector2 position, bool ui)
        {
            EventSystem.pointerOverUI = ui;
            EventSystem.pointerTarget = ui ? target : null;
            Physics.HitObject = ui ? null : target;
            var raycast = new RaycastResult { gameObject = target, screenPosition = position, worldPosition = target.transform.position };
            return new PointerEventData(EventSystem.current)
            {
                position = position, pressPosition = position, button = PointerEventData.InputButton.Left, pointerId = -1,
                pointerCurrentRaycast = raycast, pointerPressRaycast = raycast, pointerEnter = target, eligibleForClick = true,
            };
        }

        // Press: selection follows the pressed object, then the pointer-down handler; the mouse is held this frame.
        private static void Press(GameObject target, PointerEventData data)
        {
            var system = EventSystem.current;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject) system.SetSelectedGameObject(null, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.rawPointerPress = target;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            Input.SetMouse(true, data.position);
            HeadlessPlayer.Step();
        }

        // Release: pointer-up, a click when the press was not dragged, end of drag; the mouse is released this frame.
        private static void Release(GameObject target, PointerEventData data)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (data.eligibleForClick && clickHandler != null && data.pointerPress == clickHandler)
            {
                data.clickCount = 1;
                ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }
            if (data.dragging && data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            Input.SetMouse(false, data.position);
            HeadlessPlayer.Step();
        }

        private static void Click(GameObject target)
        {
            var position = ScreenPoint(target, out _);
            var data = Pointer(target, position, true);
            if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == null) throw new CommandError($"nothing to click at {target.name}");
            Press(target, data);
            Release(target, data);
        }

        private static void Tap(GameObject target)
        {
            var position = ScreenPoint(target, out _);
            var data = Pointer(target, position, false);
            Press(target, data);
            Release(target, data);
            Physics.HitObject = null;
        }

        private static void Drag(string args)
        {
            var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3) throw new CommandError("usage: drag <path> <dx> <dy>");
            var target = Find(string.Join(" ", parts.Take(parts.Length - 2)));
            var delta = new Vector2(Number(parts[^2]), Number(parts[^1]));
            var start = ScreenPoint(target, out var ui);
            var data = Pointer(target, start, ui);
            Press(target, data);
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                data.delta = delta / steps;
                data.position = start + delta * (i / (float)steps);
                // The drag begins on the first of the ten steps whatever the distance; Unity's
                // pointer input modules begin it only once the pointer passes
                // EventSystem.pixelDragThreshold, unless an initializePotentialDrag handler clears
                // useDragThreshold. They also send pointer-up to a pressed object that is not the
                // drag handler when dragging starts, which this stub leaves until release.
                if (!data.dragging && data.pointerDrag != null)
                {
                    data.eligibleForClick = false;
                    data.dragging = true;
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                }
                if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                // Clearing eligibleForClick on every step means a drag never ends in a click, even
                // with no drag handler; in Unity, a press that moves without a drag handler still
                // clicks if it is released over the same click handler.
                data.eligibleForClick = false;
                Input.SetMouse(true, data.position);
                HeadlessPlayer.Step();
            }
            data.delta = Vector2.zero;
            Release(target, data);
            Physics.HitObject = null;
        }

        // The path is the longest leading part of the arguments that names an active object; the rest is the text.
        private static void Type(string args)
        {
            var words = args.Split(' ');
            for (int n = words.Length; n > 0; n--)
            {
                var target = Find(string.Join(" ", words.Take(n)), true);
                if (target == null) continue;
                var field = target.GetComponent<TMP_InputField>() ?? target.GetComponentInChildren<TMP_InputField>();
                if (field == null) throw new CommandError($"no input field at {target.name}");
                if (!field.IsActive() || !field.IsInteractable() || field.readOnly) throw new CommandError($"input field off at {target.name}");
                field.Type(string.Join(" ", words.Skip(n)));
                HeadlessPlayer.Step();
                return;
            }
            throw new CommandError($"no active object at {args}");
        }

        private static void Key(string args)
        {
            var keys = new List<KeyCode>();
            foreach (var name in args.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                keys.Add(!char.IsDigit(name[0]) && Enum.TryParse<KeyCode>(name, true, out var key) ? key : throw new CommandError($"unknown key: {name}"));
            if (keys.Count == 0) throw new CommandError("usage: key <Key>[+<Key>...]");
            Input.PressKeys(keys);
            HeadlessPlayer.Step();
        }
    }
}
