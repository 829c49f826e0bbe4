// Stand-in for the iTween tweening library: MoveTo, ScaleTo and RotateTo add an iTween component to the
// object that moves, scales or turns it (world position, local scale, world Euler angles) over the
// given time with Time.deltaTime, then removes itself. Hash keys are case-insensitive as in iTween;
// easetypes used: linear, easeOutSine, easeInCubic, easeOutBounce, default easeOutExpo.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum Kind
    {
        Move,
        Scale,
        Rotate
    }

    private Kind kind;
    private Vector3 from;
    private Vector3 to;
    private float time;
    private float elapsed;
    private string easeType;
    private bool stopped;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.Move, position, time, null);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        // The position must be a Vector3 here, since the cast throws for anything else; iTween
        // also accepts a Transform for this key.
        Launch(target, Kind.Move, (Vector3)args["position"], args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, scale, time, null);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Scale, (Vector3)args["scale"], args);
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Kind.Rotate, rotation, time, null);
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.Finish();
        }
    }

    /// <summary>
    /// Only time and easetype are read from the hash; iTween keys such as delay, speed, islocal,
    /// looptype and oncomplete are ignored here.
    /// </summary>
    private static void Launch(GameObject target, Kind kind, Vector3 to, Hashtable args)
    {
        float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        Launch(target, kind, to, time, args["easetype"] as string);
    }

    // A new tween replaces a running one of the same kind on that object.
    private static void Launch(GameObject target, Kind kind, Vector3 to, float time, string easeType)
    {
        foreach (var running in target.GetComponents<iTween>())
        {
            if (running.kind == kind)
            {
                running.Finish();
            }
        }
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.to = to;
        tween.time = time;
        tween.easeType = easeType;
    }

    private void Start()
    {
        from = kind == Kind.Move ? transform.position : kind == Kind.Scale ? transform.localScale : transform.eulerAngles;
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }
        elapsed += Time.deltaTime;
        float t = time > 0f ? Math.Min(elapsed / time, 1f) : 1f;
        float e = Ease(easeType, t);
        if (kind == Kind.Move)
        {
            transform.position = from + (to - from) * e;
        }
        else if (kind == Kind.Scale)
        {
            transform.localScale = from + (to - from) * e;
        }
        else
        {
            transform.eulerAngles = new Vector3(Angle(from.x, to.x, e), Angle(from.y, to.y, e), Angle(from.z, to.z, e));
        }
        if (t >= 1f)
        {
            Finish();
        }
    }

    private void Finish()
    {
        stopped = true;
        Destroy(this);
    }

    // Turns the shorter way round, as iTween does.
    private static float Angle(float from, float to, float e)
    {
        float delta = ((to - from) % 360f + 540f) % 360f - 180f;
        return from + delta * e;
    }

    private static float Ease(string easeType, float t)
    {
        switch (easeType)
        {
            case "linear":
                return t;
            case "easeOutSine":
                return MathF.Sin(t * MathF.PI / 2f);
            case "easeInCubic":
                return t * t * t;
            case "easeOutBounce":
                if (t < 1f / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
        }
    }
}
