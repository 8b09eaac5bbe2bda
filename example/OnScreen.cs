using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Inputs;
using Menus;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// What a player sees and does on any scene: the visible texts and clickable buttons of the
	/// active objects, grouped by the panel (the nearest object above them holding a game component),
	/// pointer clicks by button name, input actions pressed for one frame through Rewired player 0,
	/// keyboard keys pressed for one frame, one step of the navigation axis, the mouse (pointing at an
	/// object by name and its buttons), and "name = value" to drag a slider, pick a dropdown's option
	/// (by its text or index) or type into an input field.
	/// </summary>
	public static class OnScreen
	{
		private const int SettleFrames = 60;
		// The arrow keys drive the UI axes and the board's four-way axis (its vertical is the UI one).
		private static readonly Dictionary<string, (int[] axes, float value)> Steps = new Dictionary<string, (int[], float)>
		{
			["up"] = (new[] { (int)Actions.UIVertical }, 1f), ["down"] = (new[] { (int)Actions.UIVertical }, -1f),
			["left"] = (new[] { (int)Actions.UIHorizontal, (int)InputActionType.UINavigationFourAxis }, -1f),
			["right"] = (new[] { (int)Actions.UIHorizontal, (int)InputActionType.UINavigationFourAxis }, 1f)
		};
		private static readonly Dictionary<string, ActionElementMap.MouseBindings> MouseButtons = new Dictionary<string, ActionElementMap.MouseBindings>
		{
			["click"] = ActionElementMap.MouseBindings.LeftClick, ["rightclick"] = ActionElementMap.MouseBindings.RightClick
		};

		private static string _shown = "";
		private static List<string> _buttons = new List<string>();
		private static bool _buttonsChanged;
		private static int _shownFrame;
		private static int _movedFrame;

		/// <summary>Whether something on screen moved in the last frame (the townspeople's own walking aside).</summary>
		public static bool Moving => _movedFrame == Time.frameCount;
		private static int[] _heldAxes = new int[0];
		private static int _releasedFrame;
		private static int _pressedFrame = -2;
		private static GameObject _pointed;

		private static Player Pad => ReInput.players.GetPlayer(0);

		/// <summary>One line per panel: its name, its texts and its buttons in brackets.</summary>
		public static string Describe()
		{
			var panels = new List<(GameObject panel, List<string> items)>();
			var labels = new HashSet<TMP_Text>(UnityEngine.Object.FindObjectsOfType<Selectable>().SelectMany(c => c.GetComponentsInChildren<TMP_Text>()));
			var clickables = new HashSet<Selectable>(Clickables().Concat(Settables()));
			var items = UnityEngine.Object.FindObjectsOfType<Component>()
				.Where(c => c is TMP_Text t && !labels.Contains(t) && t.enabled || c is Text || c is Selectable s && clickables.Contains(s) || c is Image i && Drawn(i) != null);
			foreach (var item in items)
			{
				var entry = item is Selectable ? $"[{NameOf(item)}{ValueOf(item)}{Label(item)}]" : item is Image image ? Drawn(image) : Flat(TextOf(item));
				if (entry.Length == 0) continue;
				var panel = PanelOf(item.gameObject);
				var index = panels.FindIndex(p => p.panel == panel);
				if (index < 0) panels.Add((panel, new List<string> { entry }));
				else panels[index].items.Add(entry);
			}
			return string.Join("\n", panels.Select(p => p.panel.name + ": " + string.Join(" ", p.items)));
		}

		/// <summary>Whether the line can act now: its button is clickable, its object can be pointed at,
		/// or for an action, direction, mouse button or quit, nothing moves and the screen's last change
		/// brought new clickable buttons, or it has not changed or moved for a second of frames. Never
		/// in the frame the screen changed or a stepped axis was let go (a frame must read it released),
		/// nor before a pressed button has been let go.</summary>
		public static bool Ready(string line)
		{
			if (Time.frameCount == _shownFrame || Time.frameCount == _releasedFrame || Time.frameCount >= _pressedFrame && Time.frameCount < _pressedFrame + 2) return false;
			if (line.StartsWith("point ", StringComparison.OrdinalIgnoreCase)) return Pointable(line.Substring(6).Trim()) != null;
			if (OnlinePeer.Handles(line)) return OnlinePeer.Ready();
			if (MouseButtons.ContainsKey(line.ToLowerInvariant()) && !Hovered()) return false;
			if (IsKnownCommand(line))
				return _movedFrame != Time.frameCount && (_buttonsChanged && Clickables().Any() || Time.frameCount - Math.Max(_shownFrame, _movedFrame) >= SettleFrames);
			if (line.Contains('=')) return FindSettable(line.Split('=')[0].Trim()) != null;
			return Find(line) != null;
		}

		/// <summary>Clicks the named button, presses the named action or mouse button, steps the axis
		/// or points at the named object ("point name").</summary>
		public static bool Act(string line)
		{
			if (OnlinePeer.Handles(line)) return OnlinePeer.Act();
			var key = line.ToLowerInvariant();
			if (Steps.TryGetValue(key, out var step))
			{
				foreach (var axis in _heldAxes = step.axes) Pad.SetAxis(axis, step.value);
				return true;
			}
			if (MouseButtons.TryGetValue(key, out var button))
			{
				Pad.Press((int)button, ControllerType.Mouse);
				return Pressed();
			}
			if (key.StartsWith("point "))
			{
				Input.Point(_pointed = Pointable(line.Substring(6).Trim()));
				return true;
			}
			if (Enum.TryParse(line, true, out KeyboardControlsIndexes control) && Enum.IsDefined(control))
			{
				Pad.Press((int)control);
				return Pressed();
			}
			if (Enum.TryParse(line, true, out InputActionType action) && Enum.IsDefined(action))
			{
				Pad.Press((int)action);
				return Pressed();
			}
			if (IsKey(line, out var pressed))
			{
				foreach (var down in pressed) UnityEngine.Input.Press(down);
				return Pressed();
			}
			if (line.Contains('='))
			{
				var parts = line.Split('=', 2, StringSplitOptions.TrimEntries);
				return Set(parts[0], parts[1]);
			}
			return Click(line);
		}

		/// <summary>Drags the named slider to the value, picks the dropdown's option with that text (else
		/// that index) or types the text into the input field.</summary>
		public static bool Set(string name, string value)
		{
			switch (FindSettable(name))
			{
				case Slider slider when float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number):
					slider.value = number;
					return true;
				case Dropdown dropdown:
					var index = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
					if (index < 0 && !int.TryParse(value, out index)) return false;
					dropdown.value = index;
					return true;
				case TMP_InputField field:
					field.text = value;
					return true;
				default:
					return false;
			}
		}

		/// <summary>Pointer click on the active interactable button of that name, after the pointer enters it;
		/// as in Unity, every click handler on the button's object gets it.</summary>
		public static bool Click(string name)
		{
			var button = Find(name);
			if (button == null) return false;
			var data = new PointerEventData(EventSystem.current);
			foreach (var handler in button.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
			foreach (var handler in button.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(data);
			return true;
		}

		/// <summary>Runs one frame, lets go of a stepped axis, and returns the screen when it changed (else null).</summary>
		public static string Step(float deltaTime = 1f / 60f)
		{
			StandIn.Step(deltaTime);
			foreach (var axis in _heldAxes) Pad.SetAxis(axis, 0f);
			if (_heldAxes.Length > 0) _releasedFrame = Time.frameCount;
			_heldAxes = new int[0];
			// The townspeople walk and the realtime clock ticks on their own; neither is a move of the screen.
			var own = UnityEngine.Object.FindObjectsOfType<Maps.Peep>().Sum(p => Tweens(p.Character.transform)) +
				UnityEngine.Object.FindObjectsOfType<Maps.Clock>().Sum(c => Tweens(c.RealTimeRadial));
			if (DG.Tweening.DOTween.TotalPlayingTweens() > own) _movedFrame = Time.frameCount;
			var screen = Describe();
			if (screen == _shown) return null;
			var buttons = Clickables().Select(NameOf).ToList();
			_buttonsChanged = buttons.Except(_buttons).Any();
			_buttons = buttons;
			_shownFrame = Time.frameCount;
			return _shown = screen;
		}

		/// <summary>Notes the frame a button went down in (the next line waits until it is let go).</summary>
		private static bool Pressed()
		{
			_pressedFrame = Time.frameCount;
			return true;
		}

		private static int Tweens(object target) => DG.Tweening.DOTween.TweensByTarget(target, true)?.Count ?? 0;

		/// <summary>Runs frames until the line is ready, then acts; false when it never got ready.</summary>
		public static bool Do(string line) => WaitFor(line) && Act(line);

		/// <summary>Runs frames, at least one, until the line is ready, at most timeout seconds.</summary>
		public static bool WaitFor(string line, float timeout = 10f)
		{
			for (var t = 0f; t <= timeout; t += 1f / 60f)
			{
				Step();
				if (Ready(line)) return true;
			}
			return false;
		}

		/// <summary>Whether the board's mouse hover (a physics tick after the pointer moves) has taken up the
		/// pointed 2D object, so that a click acts on it; elsewhere at once.</summary>
		private static bool Hovered()
		{
			var mouse = UnityEngine.Object.FindObjectOfType<MouseController>();
			return mouse == null || _pointed == null || _pointed.GetComponent<Collider2D>() == null ||
				Fields.Get<Types.InputGameMode>(mouse, "_currentGameMode") != Types.InputGameMode.Board || Fields.Get<Transform>(mouse, "_lastObject") == _pointed.transform;
		}

		/// <summary>"key U": the keyboard key U, pressed for one frame; "key LeftShift+R" presses the keys together.</summary>
		private static bool IsKey(string line, out KeyCode[] keys)
		{
			keys = line.StartsWith("key ", StringComparison.OrdinalIgnoreCase)
				? line.Substring(4).Split('+').Select(k => Enum.TryParse(k.Trim(), true, out KeyCode key) && Enum.IsDefined(key) ? key : KeyCode.None).ToArray()
				: new KeyCode[0];
			return keys.Length > 0 && !keys.Contains(KeyCode.None);
		}

		private static bool IsKnownCommand(string line) =>
			line == "quit" || Steps.ContainsKey(line.ToLowerInvariant()) || IsKey(line, out _) || MouseButtons.ContainsKey(line.ToLowerInvariant()) ||
			Enum.TryParse(line, true, out KeyboardControlsIndexes c) && Enum.IsDefined(c) ||
			Enum.TryParse(line, true, out InputActionType a) && Enum.IsDefined(a);

		/// <summary>The active object of that name, as the pointer can reach it.</summary>
		private static GameObject Pointable(string name) =>
			UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => string.Equals(t.name, name, StringComparison.OrdinalIgnoreCase))?.gameObject;

		private static Selectable Find(string name) =>
			Clickables().FirstOrDefault(c => string.Equals(NameOf(c), name, StringComparison.OrdinalIgnoreCase));

		/// <summary>A button's name; one copied at run time (a job button) goes by its label.</summary>
		private static string NameOf(Component button) =>
			button.name.EndsWith("(Clone)") && button.GetComponentInChildren<TMP_Text>() is TMP_Text label ? Flat(label.text) : button.name;

		private static Selectable FindSettable(string name) =>
			Settables().FirstOrDefault(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase));

		/// <summary>Sliders, dropdowns and input fields the player can change now.</summary>
		private static IEnumerable<Selectable> Settables() =>
			UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => (s is Slider || s is Dropdown || s is TMP_InputField) && s.enabled && s.interactable);

		private static string ValueOf(Component control) => control switch
		{
			Slider s => " = " + s.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture),
			Dropdown d => d.options.Count > d.value ? " = " + d.options[d.value].text : "",
			TMP_InputField f => " = " + Flat(f.text),
			Toggle t => t.isOn ? " on" : " off",
			_ => ""
		};

		/// <summary>While the menus' animation guard is up, a pointer click lands on it, not on a button; a button
		/// whose graphic is no raycast target lets clicks through.</summary>
		private static IEnumerable<Selectable> Clickables() =>
			UnityEngine.Object.FindObjectsOfType<AnimationGuard>().Any(g => g.TheGuard.activeInHierarchy)
				? Enumerable.Empty<Selectable>()
				: UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => s is IPointerClickHandler && s.enabled && s.interactable && s.GetComponent<Graphic>()?.raycastTarget != false);

		/// <summary>What an image shows only as drawing, as a value: a player widget's ring, the share of its target
		/// that its angle draws (PlayerWidget.RotateLine), and the clock's radial, the time left of the day. Read
		/// while nothing moves, so a turning ring or hand shows where it settles.</summary>
		private static string Drawn(Image image)
		{
			var value = image.name.EndsWith(" Ring") ? $"{image.name.Split(' ')[0].ToLowerInvariant()} {1 - image.material.GetFloat("_Angle") / RingEmpty:0%}"
				: image.transform.parent.GetComponent<Maps.Clock>() != null && image.name == "Radial" ? $"time left {Maps.Clock.TimeSlices * (1 - image.fillAmount):0}"
				: null;
			if (value != null && (!Moving || !DrawnShown.ContainsKey(image))) DrawnShown[image] = value;
			return value == null ? null : DrawnShown[image];
		}

		private static readonly Dictionary<Image, string> DrawnShown = new Dictionary<Image, string>();
		/// <summary>The angle of an empty ring.</summary>
		internal static readonly float RingEmpty = (float)typeof(Players.PlayerWidget).GetField("LowValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();

		private static string TextOf(Component c) => c is TMP_Text t ? t.text : ((Text)c).text;

		private static string Flat(string text) => string.Join(" ", (text ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

		private static string Label(Component button)
		{
			var label = Flat(string.Join(" ", button.GetComponentsInChildren<TMP_Text>().Select(t => t.text)
				.Where(t => !string.Equals(t.Replace(" ", ""), NameOf(button).Replace(" ", ""), StringComparison.OrdinalIgnoreCase))));
			return label.Length == 0 ? "" : $" \"{label}\"";
		}

		/// <summary>The nearest object above that holds a game component and is not itself a button.</summary>
		private static GameObject PanelOf(GameObject item)
		{
			var game = typeof(GameManager).Assembly;
			for (var t = item.transform.parent; t != null; t = t.parent)
				if (t.GetComponent<Selectable>() == null && t.GetComponents<MonoBehaviour>().Any(b => b.GetType().Assembly == game))
					return t.gameObject;
			return item.transform.root.gameObject;
		}
	}
}
