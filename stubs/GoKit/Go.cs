// Replacement for the GoKit tween library: the calls the scripts make, written from them. Tweens
// advance every frame in scaled time from a hidden object kept across loads; each eases a named
// property or field of its target from its start value to the end value (added to the start when
// relative), and a finished tween is removed and calls its onComplete.
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear, quadratic-in and bounce-in easing exist here, where GoKit has many more ease types.
/// </summary>
public enum GoEaseType { Linear, QuadIn, BounceIn }

/// <summary>
/// This config has no iteration or loop settings, so every tween here plays once, unlike GoKit's
/// config with setIterations.
/// </summary>
public class GoTweenConfig
{
    internal List<(string member, object end, bool relative)> properties = new List<(string, object, bool)>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal float delay;
    internal Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig localPosition(Vector3 end, bool isRelative = false) { return Add("localPosition", end, isRelative); }
    public GoTweenConfig scale(Vector3 end, bool isRelative = false) { return Add("localScale", end, isRelative); }
    public GoTweenConfig localEulerAngles(Vector3 end, bool isRelative = false) { return Add("localEulerAngles", end, isRelative); }
    public GoTweenConfig colorProp(string propertyName, Color end, bool isRelative = false) { return Add(propertyName, end, isRelative); }
    public GoTweenConfig floatProp(string propertyName, float end, bool isRelative = false) { return Add(propertyName, end, isRelative); }

    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }

    private GoTweenConfig Add(string member, object end, bool relative)
    {
        properties.Add((member, end, relative));
        return this;
    }
}

public abstract class AbstractGoTween
{
    public object target { get; protected set; }

    // Advances the tween; true once it has finished.
    internal abstract bool Advance(float deltaTime);
}

public class GoTween : AbstractGoTween
{
    private float _duration, _elapsed;
    private GoTweenConfig _config;
    private Action<AbstractGoTween> _onComplete;
    private object[] _starts;

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        _duration = duration;
        _config = config;
        _onComplete = onComplete ?? config.onCompleteHandler;
    }

    internal override bool Advance(float deltaTime)
    {
        _elapsed += deltaTime;
        if (_elapsed < _config.delay) return false;

        if (_starts == null)
            _starts = _config.properties.ConvertAll(p => Get(p.member)).ToArray();

        float t = _duration > 0 ? Mathf.Min(1f, (_elapsed - _config.delay) / _duration) : 1f;
        float eased = Ease(_config.easeType, t);
        for (int i = 0; i < _starts.Length; i++)
        {
            dynamic start = _starts[i], end = _config.properties[i].end;
            if (_config.properties[i].relative) end = start + end;
            Set(_config.properties[i].member, start + (end - start) * eased);
        }

        if (t < 1f) return false;
        if (_onComplete != null) _onComplete(this);
        return true;
    }

    private static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.QuadIn: return t * t;
            case GoEaseType.BounceIn: return 1f - BounceOut(1f - t);
            default: return t;
        }
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    private object Get(string member)
    {
        var property = target.GetType().GetProperty(member);
        return property != null ? property.GetValue(target) : target.GetType().GetField(member).GetValue(target);
    }

    private void Set(string member, object value)
    {
        var property = target.GetType().GetProperty(member);
        if (property != null) property.SetValue(target, value);
        else target.GetType().GetField(member).SetValue(target, value);
    }
}

public static class Go
{
    private static List<AbstractGoTween> _tweens = new List<AbstractGoTween>();
    private static GoKitUpdater _updater;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        // The hidden updater goes with the world when the host clears it, and its tweens with it.
        if (_updater == null)
        {
            _tweens.Clear();
            GameObject obj = new GameObject("GoKit");
            Object.DontDestroyOnLoad(obj);
            _updater = obj.AddComponent<GoKitUpdater>();
        }
        _tweens.Add(tween);
    }

    public static bool removeTween(AbstractGoTween tween) { return _tweens.Remove(tween); }

    public static void killAllTweensWithTarget(object target) { _tweens.RemoveAll(t => t.target == target); }

    internal static void Update(float deltaTime)
    {
        foreach (AbstractGoTween tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween)) continue;
            // A tween whose target was destroyed stops.
            bool gone = tween.target is Object && (Object)tween.target == null;
            if (gone || tween.Advance(deltaTime)) _tweens.Remove(tween);
        }
    }
}

public class GoKitUpdater : MonoBehaviour
{
    private void Update() { Go.Update(Time.deltaTime); }
}
