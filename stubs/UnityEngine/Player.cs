// Unity engine stand-in: the Player, which drives the loaded scene with text commands (tap, type, pick, drag, wait, focus, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Player
	{
		static int reportedErrors;

		public static string Run(string commands)
		{
			var output = new StringWriter();
			Run(new StringReader(commands), output);
			return output.ToString();
		}

		// Runs the lines until "quit" or the end; every command but wait is followed by one frame.
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				bool go = Command(line, output);
				foreach (string e in Errors()) output.WriteLine("error: " + e);
				output.Flush();
				if (!go) break;
			}
		}

		static List<string> Errors()
		{
			if (reportedErrors > Engine.errors.Count) reportedErrors = 0;
			List<string> list = Engine.errors.GetRange(reportedErrors, Engine.errors.Count - reportedErrors);
			reportedErrors = Engine.errors.Count;
			return list;
		}

		static bool Command(string line, TextWriter output)
		{
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			switch (cmd)
			{
				case "quit": return false;
				case "wait":
					if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) Engine.Wait(s);
					else output.WriteLine("bad seconds: " + rest);
					return true;
				case "show": Show(rest, output); break;
				case "focus":
					if (rest != "on" && rest != "off") { output.WriteLine("focus on|off"); return true; }
					if (rest == "on") Engine.focused = true;
					foreach (MonoBehaviour b in Engine.behaviours.ToArray())
						if (b.isOn) Engine.Message(b, "OnApplicationFocus", new object[] { rest == "on" });
					Engine.focused = rest == "on";
					break;
				case "tap": Tap(rest, output); break;
				case "type": TypeText(rest, output); break;
				case "pick": Pick(rest, output); break;
				case "drag": Drag(rest, output); break;
				default: output.WriteLine("unknown command: " + line); return true;
			}
			Engine.Frame();
			return true;
		}

		// The object at PATH, if it can take a touch; otherwise says why not.
		static GameObject Target(string path, TextWriter output, bool needCollider)
		{
			GameObject g = Engine.Find(path);
			if ((object)g == null) { output.WriteLine("no object: " + path); return null; }
			if (!g.activeInHierarchy) { output.WriteLine("inactive: " + path); return null; }
			Collider c = g.GetComponent<Collider>();
			// An object with no Collider still takes the tap here, whereas NGUI's UICamera only
			// delivers touches to objects its raycast hits through a collider.
			if (needCollider && c != null && !c.enabled) { output.WriteLine("disabled: " + path); return null; }
			return g;
		}

		// Splits "PATH ARG" where the path may hold spaces: the longest leading part that names an object.
		static GameObject Split(string rest, out string path, out string arg)
		{
			string[] words = rest.Split(' ');
			for (int n = words.Length; n >= 1; n--)
			{
				path = string.Join(" ", words, 0, n);
				arg = string.Join(" ", words, n, words.Length - n);
				GameObject g = Engine.Find(path);
				if ((object)g != null) return g;
			}
			path = words[0];
			arg = string.Join(" ", words, 1, words.Length - 1);
			return null;
		}

		static void Tap(string path, TextWriter output)
		{
			GameObject g = Target(path, output, true);
			if ((object)g == null) return;
			// as in Unity, a touch arrives in an Update: after the Start of what was switched on in the frame before
			Engine.RunStarts();
			g.SendMessage("OnPress", true);
			g.SendMessage("OnPress", false);
			g.SendMessage("OnClick");
			UIEventListener listener = g.GetComponent<UIEventListener>();
			if (listener != null && listener.onClick != null) listener.onClick(g);
			foreach (UIButton button in g.GetComponents<UIButton>())
				if (button.enabled) EventDelegate.Execute(button.onClick);
		}

		static void TypeText(string rest, TextWriter output)
		{
			Split(rest, out string path, out string text);
			GameObject g = Target(path, output, true);
			if ((object)g == null) return;
			UIInput input = g.GetComponent<UIInput>();
			if (input == null) { output.WriteLine("no input: " + path); return; }
			input.value = text;
			UIInput before = UIInput.current;
			UIInput.current = input;
			EventDelegate.Execute(input.onSubmit);
			UIInput.current = before;
		}

		static void Pick(string rest, TextWriter output)
		{
			Split(rest, out string path, out string item);
			GameObject g = Target(path, output, true);
			if ((object)g == null) return;
			UIPopupList popup = g.GetComponent<UIPopupList>();
			if (popup == null) { output.WriteLine("no popup list: " + path); return; }
			if (!popup.items.Contains(item)) { output.WriteLine("no item " + item + " in " + path); return; }
			popup.value = item;
		}

		static void Drag(string rest, TextWriter output)
		{
			string[] w = rest.Split(' ');
			if (w.Length < 3 || !float.TryParse(w[w.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
				|| !float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
			{ output.WriteLine("drag PATH DX DY"); return; }
			string path = string.Join(" ", w, 0, w.Length - 2);
			GameObject g = Target(path, output, false);
			if ((object)g == null) return;
			g.SendMessage("OnDrag", new Vector2(dx, dy));
			UIScrollView view = g.GetComponentInParent<UIScrollView>();
			if (view != null) view.MoveRelative(new Vector3(dx, dy, 0));
		}

		// Prints "path: what it shows" for every active object under PATH (all roots when none); a popup list shows its value [items].
		static void Show(string path, TextWriter output)
		{
			if (path.Length == 0) { foreach (GameObject r in Engine.Kids(null)) Show(r, output); return; }
			GameObject g = Engine.Find(path);
			if ((object)g == null) output.WriteLine("no object: " + path);
			else if (!g.activeInHierarchy) output.WriteLine("inactive: " + path);
			else Show(g, output);
		}

		static void Show(GameObject g, TextWriter output)
		{
			if (!g.activeInHierarchy) return;
			var shown = new List<string>();
			foreach (Component c in g.components)
			{
				string s = null;
				if (c is Behaviour b && !b.enabled) continue;
				if (c is UILabel label) s = label.text;
				else if (c is UISprite sprite) s = sprite.spriteName;
				else if (c is UI2DSprite sprite2D) s = Name(sprite2D.sprite2D);
				else if (c is UITexture texture) s = Name(texture.mainTexture);
				else if (c is SpriteRenderer renderer && renderer.enabled) s = Name(renderer.sprite);
				else if (c is UIPopupList popup) s = popup.value + " [" + string.Join(", ", popup.items) + "]";
				if (!string.IsNullOrEmpty(s)) shown.Add(s.Replace("\r", "").Replace("\n", "\\n"));
			}
			if (shown.Count > 0) output.WriteLine(Engine.PathOf(g) + ": " + string.Join(" | ", shown));
			foreach (GameObject child in Engine.Kids(g)) Show(child, output);
		}

		static string Name(Object o) { return o ? o.name : null; }
	}
}
