// Replacement for the DOTween plug-in: each tween moves a value from where it is to its end over its
// duration on the engine stand-in's frame loop, then calls OnComplete.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
  public class Tween {
    readonly float from, to, duration;
    readonly Action<float> set;
    float elapsed;
    internal Action onComplete;
    internal Tween (float from, float to, float duration, Action<float> set) {
      this.from = from; this.to = to; this.duration = duration; this.set = set;
      DOTween.tweens.Add (this);
    }
    internal bool step (float dt) {
      elapsed += dt;
      float t = Math.Min (1, elapsed / duration);
      // Moves linearly, so halfway through the duration the value is at the midpoint; DOTween by
      // default eases with OutQuad.
      set (from + (to - from) * t);
      if (t < 1) return false;
      onComplete?.Invoke ();
      return true;
    }
  }

  public static class DOTween {
    internal static readonly List<Tween> tweens = new List<Tween> ();
    internal static void update (float dt) {
      foreach (var t in tweens.ToArray ())
        if (t.step (dt)) tweens.Remove (t);
    }
  }

  public static class ShortcutExtensions {
    public static Tween DOScale (this Transform target, float endValue, float duration) {
      return new Tween (target.localScale.x, endValue, duration, v => target.localScale = Vector3.one * v);
    }
    public static Tween DOLocalMoveX (this Transform target, float endValue, float duration) {
      return new Tween (target.localPosition.x, endValue, duration, v => target.localPosition.x = v);
    }
    public static Tween DOFade (this CanvasGroup target, float endValue, float duration) {
      return new Tween (target.alpha, endValue, duration, v => target.alpha = v);
    }
    public static T OnComplete<T> (this T tween, Action action) where T : Tween {
      tween.onComplete = action;
      return tween;
    }
  }
}
