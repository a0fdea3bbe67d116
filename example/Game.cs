using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

// The game's start: does the engine's part and passes each typed line, one user action, to the scripts.
public static class Game {

	public static void Main(){
		bool quit = false;
		Application.quitting += () => quit = true;
		load();
		string line;
		while(!quit && (line = Console.ReadLine()) != null){
			act(line);
		}
	}

	public static void load(){
		Engine.buildScene = Scenes.build;
		Engine.scene.Clear();
		Application.LoadLevel("menu");
		Engine.runStarts();
	}

	// "Object.member = value", "Object.method(args)" or "show Object".
	public static void act(string line){
		try {
			Match m = Regex.Match(line.Trim(), @"^(?:show (\w+)|(\w+)\.(\w+)\s*(?:=\s*(.*)|\((.*)\)))$");
			string name = m.Groups[1].Value + m.Groups[2].Value; // the object, after "show" or before the dot
			if(!m.Success){
				Console.WriteLine("?");
			}else if(m.Groups[1].Value == "RenderSettings"){
				Console.WriteLine("ambientIntensity = " + text(RenderSettings.ambientIntensity));
			}else if(GameObject.Find(name) is GameObject o){
				if(m.Groups[1].Success) show(o);
				else if(m.Groups[4].Success) set(o, m.Groups[3].Value, m.Groups[4].Value.Trim());
				else call(o, m.Groups[3].Value, m.Groups[5].Value);
			}else{
				Console.WriteLine("no object " + name);
			}
		} catch(Exception e){
			Console.WriteLine((e.InnerException ?? e).Message);
		}
		Engine.runStarts();
	}

	static void set(GameObject o, string member, string value){
		foreach(Component c in o.GetComponents<Component>()){
			FieldInfo f = c.GetType().GetField(member);
			if(f != null){
				f.SetValue(c, parse(value, f.FieldType));
				return;
			}
		}
		Console.WriteLine("no field " + member);
	}

	static void call(GameObject o, string method, string args){
		foreach(Component c in o.GetComponents<Component>()){
			MethodInfo mi = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method);
			if(mi == null) continue;
			string[] parts = args.Trim() == "" ? new string[0] : args.Split(',').Select(s => s.Trim()).ToArray();
			ParameterInfo[] ps = mi.GetParameters();
			object[] values;
			if(ps.Length == 1 && ps[0].ParameterType.IsArray){
				Array a = Array.CreateInstance(ps[0].ParameterType.GetElementType(), parts.Length);
				for(int i = 0; i < parts.Length; i++) a.SetValue(parse(parts[i], a.GetType().GetElementType()), i);
				values = new object[] { a };
			}else{
				values = ps.Select((p, i) => parse(parts[i], p.ParameterType)).ToArray();
			}
			object result = mi.Invoke(c, values);
			if(result is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
			else if(mi.ReturnType != typeof(void)) Console.WriteLine(text(result));
			return;
		}
		Console.WriteLine("no method " + method);
	}

	static object parse(string s, Type type){
		if(typeof(Component).IsAssignableFrom(type)) return GameObject.Find(s).GetComponent(type);
		return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	static string text(object v){
		if(v == null) return "null";
		if(v is UnityEngine.Object u) return u.name;
		if(v is IEnumerable list && !(v is string)) return string.Join(",", list.Cast<object>().Select(text));
		return Convert.ToString(v, CultureInfo.InvariantCulture);
	}

	static string state(GameObject o){
		return o.name + (o.active ? " (active)" : " (inactive)");
	}

	static void show(GameObject o){
		Console.WriteLine(state(o));
		foreach(Component c in o.GetComponents<Component>()){
			Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", c.GetType().GetFields().Select(f => f.Name + " = " + text(f.GetValue(c)))));
		}
		for(int i = 0; i < o.transform.GetChildCount(); i++){
			Console.WriteLine("    " + state(o.transform.GetChild(i).gameObject));
		}
	}
}
