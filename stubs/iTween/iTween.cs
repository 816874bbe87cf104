// Stand-in for iTween: moves (in local space, as every caller asks), scales and punches a GameObject over time. Each
// tween is an iTween component on the moved object, removed when it ends, when a new tween of its kind starts on the
// object, or when the caller destroys it.
// The onstart, onupdate and oncomplete methods are called by name on their target object, with their params.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutExpo,
		linear,
		easeOutElastic
	}

	private enum Kind
	{
		Move,
		Scale,
		Punch
	}

	private Kind kind;
	private Hashtable args;
	private float time = 1f;
	private float delay;
	private float speed;
	private EaseType easeType = EaseType.easeOutExpo;
	private Vector3 from;
	private Vector3 to;
	private float elapsed;
	private bool running;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, args);
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Punch, args);
	}

	private static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween tween in target.GetComponents(typeof(iTween)))
		{
			if (tween.kind == kind)
			{
				Destroy(tween);
			}
		}
		iTween tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.args = args;
		if (args.Contains("time"))
		{
			tw.time = Convert.ToSingle(args["time"]);
		}
		if (args.Contains("delay"))
		{
			tw.delay = Convert.ToSingle(args["delay"]);
		}
		if (args.Contains("speed"))
		{
			tw.speed = Convert.ToSingle(args["speed"]);
		}
		if (args.Contains("easetype"))
		{
			tw.easeType = (EaseType)args["easetype"];
		}
	}

	void Start()
	{
		if (delay <= 0f)
		{
			Begin();
		}
	}

	void Update()
	{
		if (!running)
		{
			delay -= Time.deltaTime;
			if (delay <= 0f)
			{
				Begin();
			}
			return;
		}
		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(t);
		Call("onupdate");
		if (t >= 1f)
		{
			running = false;
			enabled = false;
			Call("oncomplete");
			Destroy(this);
		}
	}

	private void Begin()
	{
		running = true;
		switch (kind)
		{
			case Kind.Move:
				from = transform.localPosition;
				to = (Vector3)args["position"];
				break;
			case Kind.Scale:
				from = transform.localScale;
				to = (Vector3)args["scale"];
				break;
			default:
				from = transform.localScale;
				to = (Vector3)args["amount"];
				break;
		}
		if (speed > 0f && kind != Kind.Punch)
		{
			time = (to - from).magnitude / speed;
		}
		Call("onstart");
	}

	private void Apply(float t)
	{
		if (kind == Kind.Punch)
		{
			transform.localScale = from + to * Punch(t);
			return;
		}
		Vector3 v = from + (to - from) * Ease(t);
		if (kind == Kind.Scale)
		{
			transform.localScale = v;
		}
		else
		{
			transform.localPosition = v;
		}
	}

	private float Ease(float t)
	{
		if (t >= 1f || easeType == EaseType.linear)
		{
			return t;
		}
		if (easeType == EaseType.easeOutExpo)
		{
			return 1f - MathF.Pow(2f, -10f * t);
		}
		return MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * MathF.PI / 0.3f) + 1f;
	}

	private static float Punch(float t)
	{
		return t >= 1f ? 0f : (1f - t) * MathF.Sin(t * 6f * MathF.PI);
	}

	private void Call(string key)
	{
		if (!args.Contains(key))
		{
			return;
		}
		((GameObject)args[key + "target"]).SendMessage((string)args[key], args[key + "params"], SendMessageOptions.DontRequireReceiver);
	}
}
