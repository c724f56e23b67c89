// The input script: lines of `FRAME ACTION ARGS`, applied before that frame runs. '#' starts a comment.
//   tap X Y | hold X Y | move-touch X Y | release | swipe left|right|up|down
//   key K | keydown K | keyup K | button NAME | axis NAME VALUE
//   click NAME-OR-PATH | submit [NAME] | cancel | move up|down|left|right | select NAME | drag NAME X Y
//   gui LABEL | type TEXT | screen | call OBJECT Component.Method [ARG] | dump OBJECT | quit
//   pause-app | resume-app (the app sent to the background and back: OnApplicationPause) | low-memory (the OS warning)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputScript
{
	readonly SortedDictionary<int, List<Action>> m_Actions = new SortedDictionary<int, List<Action>>();

	public InputScript(string text)
	{
		foreach (var raw in text.Split('\n'))
		{
			var line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			var parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
			int frame = int.Parse(parts[0]);
			Add(frame, parts[1], parts.Length > 2 ? parts[2] : "");
		}
	}

	void At(int frame, Action a)
	{
		if (!m_Actions.TryGetValue(frame, out var list)) m_Actions[frame] = list = new List<Action>();
		list.Add(a);
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static Vector2 Point(string args) { var p = args.Split(' '); return new Vector2(F(p[0]), F(p[1])); }
	static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

	public void Add(int frame, string action, string args)
	{
		switch (action)
		{
			case "tap": At(frame, () => Input.TouchBegin(Point(args))); At(frame + 1, () => Input.TouchEnd()); break;
			case "hold": At(frame, () => Input.TouchBegin(Point(args))); break;
			case "move-touch": At(frame, () => Input.TouchMove(Point(args))); break;
			case "release": At(frame, () => Input.TouchEnd()); break;
			case "swipe":
			{
				var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
				var d = args == "left" ? Vector2.left : args == "right" ? Vector2.right : args == "up" ? Vector2.up : Vector2.down;
				At(frame, () => Input.TouchBegin(c));
				for (int i = 1; i <= 4; i++) { int k = i; At(frame + i, () => Input.TouchMove(c + d * (Screen.width * 0.1f * k))); }
				At(frame + 5, () => Input.TouchEnd());
				break;
			}
			case "key": At(frame, () => Input.PressKey(Key(args))); At(frame + 1, () => Input.ReleaseKey(Key(args))); break;
			case "keydown": At(frame, () => Input.PressKey(Key(args))); break;
			case "keyup": At(frame, () => Input.ReleaseKey(Key(args))); break;
			case "button": At(frame, () => Input.PressButton(args)); At(frame + 1, () => Input.ReleaseButton(args)); break;
			case "axis": { var p = args.Split(' '); At(frame, () => Input.SetAxis(p[0], F(p[1]))); break; }
			case "click": At(frame, () => EventSystem.Click(Find(args))); break;
			case "submit": At(frame, () => EventSystem.Submit(args.Length > 0 ? Find(args) : null)); break;
			case "cancel": At(frame, () => EventSystem.Cancel(null)); break;
			case "move": At(frame, () => EventSystem.Move((MoveDirection)Enum.Parse(typeof(MoveDirection), args, true))); break;
			case "select": At(frame, () => EventSystem.Select(Find(args))); break;
			case "drag": { var p = args.Split(new[] { ' ' }, 2); At(frame, () => EventSystem.Drag(Find(p[0]), Point(p[1]))); break; }
			case "gui": At(frame, () => GUI.Press(args)); break;
			case "type": At(frame, () => GUI.Type(args)); break;
			case "screen": At(frame, () => ScreenPrinter.Print()); break;
			case "call": At(frame, () => Call(args)); break;
			case "dump": At(frame, () => { Engine.Output("[dump] frame " + Time.frameCount); Dump(Find(args).transform, "  "); }); break;
			case "low-memory": At(frame, () => Application.RaiseLowMemory()); break;
			case "quit": At(frame, () => Application.Quit()); break;
			case "pause-app": At(frame, () => Engine.Broadcast("OnApplicationPause", true)); break;
			case "resume-app": At(frame, () => Engine.Broadcast("OnApplicationPause", false)); break;
			default: throw new FormatException("unknown input action '" + action + "'");
		}
	}

	// Finds a GameObject by path or name, inactive ones too (a click on an inactive object is then refused).
	public static GameObject Find(string nameOrPath)
	{
		var go = GameObject.Find(nameOrPath);
		if (go != null) return go;
		var hits = Engine.LiveObjects().Where(g => g.name == nameOrPath || Path(g).EndsWith("/" + nameOrPath)).ToList();
		var hit = hits.FirstOrDefault(g => g.activeInHierarchy) ?? hits.FirstOrDefault();
		if (hit == null) Engine.Output("[input] no object " + nameOrPath);
		return hit;
	}

	public static string Path(GameObject go)
	{
		var names = new List<string>();
		for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.name);
		return string.Join("/", names);
	}

	// `call OBJECT Component.Method [ARG]`: what an inspector button or the editor does.
	static void Call(string args)
	{
		var p = args.Split(new[] { ' ' }, 3);
		var go = Find(p[0]);
		var cm = p[1].Split('.');
		var comp = go.GetComponent(cm[0]);
		var m = comp.GetType().GetMethods().First(x => x.Name == cm[1] && x.GetParameters().Length == (p.Length > 2 ? 1 : 0));
		var result = m.Invoke(comp, p.Length > 2 ? new object[] { Convert.ChangeType(p[2], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null);
		Engine.Output("[call] " + p[0] + " " + p[1] + (result != null ? " -> " + result : ""));
	}

	// `dump OBJECT`: the object's tree; per object its active flag, its mesh (vertices, sub-meshes, first UV and vertex
	// colour), its renderer (shown or hidden, materials), a light and an audio event (playing or stopped).
	static void Dump(Transform t, string indent)
	{
		var line = indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)");
		var mf = t.GetComponent<MeshFilter>();
		if (mf != null && mf.sharedMesh != null)
		{
			var m = mf.sharedMesh;
			Vector2[] uv = m.uv;
			Color[] c = m.colors;
			line += " mesh v=" + m.vertexCount + " sub=" + m.subMeshCount
				+ (uv.Length > 0 ? string.Format(CultureInfo.InvariantCulture, " uv0=({0:F2},{1:F2})", uv[0].x, uv[0].y) : "")
				+ (c.Length > 0 ? string.Format(CultureInfo.InvariantCulture, " colour0=({0:F2},{1:F2},{2:F2})", c[0].r, c[0].g, c[0].b) : "");
		}
		var r = t.GetComponent<Renderer>();
		if (r != null) line += (r.enabled ? " shown " : " hidden ") + string.Join(",", r.sharedMaterials.Select(x => x != null ? x.name : "none"));
		if (t.GetComponent<Light>() != null) line += " light";
		var e = t.GetComponent<FMODUnity.StudioEventEmitter>();
		if (e != null) line += " " + e.Event + (e.IsPlaying() ? " playing" : " stopped");
		Engine.Output(line);
		for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), indent + "  ");
	}

	public void Apply(int frame)
	{
		if (!m_Actions.TryGetValue(frame, out var list)) return;
		m_Actions.Remove(frame);
		foreach (var a in list)
		{
			try { a(); }
			catch (Exception e) { Engine.Output("[input] frame " + frame + ": " + (e.InnerException ?? e).Message); }
		}
	}
}
