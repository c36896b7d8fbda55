// Stand-in for the DragonBones Unity runtime: armature components whose animations loop on game time (0.5 s a loop) and dispatch loopComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class EventObject
    {
        public const string LOOP_COMPLETE = "loopComplete";
        public string type;
        public AnimationState animationState;
    }

    public class AnimationState
    {
        public string name;
        internal int playTimes;
    }

    public class Armature
    {
        internal Armature(UnityArmatureComponent owner) { animation = new Animation(owner); }
        public Animation animation { get; }
    }

    public class Animation
    {
        /// <summary>
        /// Every animation loops each half second of game time, whatever its length in the armature
        /// data. DragonBones plays each animation at its own duration instead.
        /// </summary>
        internal const float LoopLength = 0.5f;
        static readonly List<Animation> playing = new List<Animation>();
        static bool hooked;

        readonly UnityArmatureComponent owner;
        AnimationState state;
        float elapsed;
        int loops;

        public float timeScale = 1f;
        public string lastAnimationName => state?.name;
        public bool isPlaying { get; private set; }

        internal Animation(UnityArmatureComponent owner) { this.owner = owner; }

        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            if (!hooked) { hooked = true; Engine.AddFrameHook(Advance); Engine.Resetting += playing.Clear; }
            state = new AnimationState { name = animationName ?? state?.name, playTimes = playTimes };
            elapsed = 0;
            loops = 0;
            isPlaying = true;
            if (!playing.Contains(this)) playing.Add(this);
            return state;
        }

        static void Advance(float dt)
        {
            foreach (var a in playing.ToArray())
            {
                if (a.owner == null) { playing.Remove(a); continue; }
                if (!a.isPlaying || !a.owner.isActiveAndEnabled || a.timeScale <= 0) continue;
                a.elapsed += dt * a.timeScale;
                while (a.isPlaying && a.elapsed >= LoopLength - 1e-5f)
                {
                    a.elapsed -= LoopLength;
                    var current = a.state;
                    a.loops++;
                    // A playTimes of -1 or 0 loops forever here. In DragonBones, 0 loops forever
                    // and -1 takes the play count from the animation data.
                    if (current.playTimes > 0 && a.loops >= current.playTimes) a.isPlaying = false;
                    // Only loopComplete is dispatched, the last loop included. DragonBones also
                    // dispatches other events, such as start and complete.
                    a.owner.DispatchEvent(EventObject.LOOP_COMPLETE, new EventObject { type = EventObject.LOOP_COMPLETE, animationState = current });
                    if (a.state != current) break;
                }
                if (!a.isPlaying) playing.Remove(a);
            }
        }
    }

    public abstract class UnityEventDispatcher<T> : MonoBehaviour
    {
        readonly Dictionary<string, List<ListenerDelegate<T>>> listeners = new Dictionary<string, List<ListenerDelegate<T>>>();

        public bool HasEventListener(string type) => listeners.TryGetValue(type, out var list) && list.Count > 0;
        public void AddEventListener(string type, ListenerDelegate<T> listener)
        {
            if (!listeners.TryGetValue(type, out var list)) listeners[type] = list = new List<ListenerDelegate<T>>();
            list.Add(listener);
        }
        public void RemoveEventListener(string type, ListenerDelegate<T> listener)
        {
            if (listeners.TryGetValue(type, out var list)) list.Remove(listener);
        }

        internal void DispatchEvent(string type, T eventObject)
        {
            if (!listeners.TryGetValue(type, out var list)) return;
            foreach (var listener in list.ToArray())
                if (list.Contains(listener)) Engine.Guard(() => listener(type, eventObject));
        }
    }

    public abstract class DragonBoneEventDispatcher : UnityEventDispatcher<EventObject> { }

    public class UnityArmatureComponent : DragonBoneEventDispatcher
    {
        [NonSerialized] Armature _armature;
        [SerializeField] string _sortingLayerName = "Default";
        [SerializeField] int _sortingOrder;

        public Armature armature => _armature ??= new Armature(this);
        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }
        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
    }
}
