using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's side of the start program: the commands of standard input (wait, pause, resume, tap, send, click,
/// screen), shared with the tests so that both drive the game the same way.
/// </summary>
public static class Commands
{
	/// <summary>Runs one command line; answers false for quit.</summary>
	public static bool Execute(string line, TextWriter output)
	{
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		try
		{
			switch (words[0])
			{
			case "quit": return false;
			case "wait": EngineHost.Run(words.Length > 1 ? Number(words[1]) : 1f); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			case "tap": EngineHost.Tap(Number(words[1]), Number(words[2])); break;
			case "send": output.WriteLine(Send(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null)); break;
			case "click": output.WriteLine(Click(words[1])); break;
			case "screen": output.Write(Screen(words.Length > 1 ? words[1] : null)); break;
			default: output.WriteLine("unknown command: " + words[0]); break;
			}
		}
		// A word that does not convert to the parameter's type is a mistake of the command, like a missing word.
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException
			|| e is ArgumentException || e is OverflowException)
		{
			output.WriteLine("bad command: " + line);
		}
		return true;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>The active object at this hierarchy path (Root/Child/...), or the first active one of this name.</summary>
	public static GameObject Find(string path)
	{
		// Each step is a name, or "name#N" for the N-th active object of that name (from 1): rows share names.
		IEnumerable<GameObject> level = EngineHost.SceneRoots();
		GameObject found = null;
		foreach (var part in path.Split('/'))
		{
			int hash = part.LastIndexOf('#'), n = 1;
			var name = part;
			if (hash > 0 && int.TryParse(part.Substring(hash + 1), out var k)) { name = part.Substring(0, hash); n = k; }
			found = level.Where(g => g.activeInHierarchy && g.name == name).Skip(n - 1).FirstOrDefault();
			if (found == null) return GameObject.Find(path);
			level = found.transform.Cast<Transform>().Select(t => t.gameObject);
		}
		return found;
	}

	/// <summary>What a scene-wired call does: a public instance METHOD on the first component of OBJECT that has it
	/// (a button's persistent call in a scene can name no other).</summary>
	public static string Send(string objectPath, string method, string arg)
	{
		var go = Find(objectPath);
		if (go == null) return "no active object " + objectPath;
		int count = arg == null ? 0 : 1;
		foreach (var c in go.GetComponents<Component>())
			for (var t = c.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
					.FirstOrDefault(k => k.Name == method && k.GetParameters().Count(p => !p.IsOptional) <= count && k.GetParameters().Length >= count);
				if (m == null) continue;
				// The given argument, then the defaults of any optional parameters.
				var ps = m.GetParameters();
				var args = ps.Select((p, i) => i < count ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
				try
				{
					var result = m.Invoke(c, args);
					return "sent " + t.Name + "." + method + (result != null ? " -> " + result : "");
				}
				catch (TargetInvocationException e) { return "exception in " + method + ": " + e.InnerException; }
			}
		return "no method " + method + "(" + (arg == null ? "" : "arg") + ") on " + objectPath;
	}

	static object Convert(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(bool)) return bool.Parse(s);
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	/// <summary>Presses the Button at PATH: its onClick listeners run when it is interactable.</summary>
	public static string Click(string path)
	{
		var go = Find(path);
		var button = go == null ? null : go.GetComponents<Button>().FirstOrDefault();
		if (button == null) return "no active button " + path;
		if (!button.interactable || !button.enabled) return "button " + path + " is not interactable";
		button.onClick.Invoke();
		return "clicked " + path;
	}

	/// <summary>The active hierarchy under PATH (all roots when null) with texts, buttons, images and sliders.</summary>
	public static string Screen(string path)
	{
		var sb = new StringBuilder();
		if (path == null) foreach (var r in EngineHost.SceneRoots()) Show(r, 0, sb);
		else if (Find(path) is GameObject go) Show(go, 0, sb);
		else sb.AppendLine("no active object " + path);
		return sb.ToString();
	}

	static void Show(GameObject go, int depth, StringBuilder sb)
	{
		if (!go.activeInHierarchy) return;
		sb.Append(' ', depth * 2).Append(go.name);
		foreach (var c in go.GetComponents<Component>())
		{
			if (c is Text text) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			else if (c is Button b) sb.Append(b.interactable ? " [button]" : " [button disabled]");
			else if (c is Image img && img.sprite != null) sb.Append(" <").Append(img.sprite.name).Append('>');
			else if (c is Slider s) sb.Append(" slider=").Append(s.value.ToString(CultureInfo.InvariantCulture));
		}
		sb.AppendLine();
		foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
	}
}
