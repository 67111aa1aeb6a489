/*
 * Plays sprite key-frame animations on a SpriteRenderer, using named animation sets organised into
 * groups: one group is current, and within it one set is current. StartAnimation picks a set,
 * resets its counters and registers this component's node with ELVONEXSpriteAnimatorManager.
 * UpdateAnimation is the public per-tick step: it advances frames by scaled delta time and handles
 * the start delay, the loop delay, queued next animations and one-shot endings. StopAnimation and
 * OnDisable unregister from the manager, and StopAnimation can fall back to the default animation.
 * When ReloadFromSourceAnimator is set, the current group's set list can be rebuilt from the clips
 * of an Animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class ELVONEXComplexSpriteAnimator : MonoBehaviour
{
    /// <summary>
    /// Set in OnDestroy and OnApplicationQuit so that OnDisable skips its stop and unregister work
    /// while the object or the application is going away.
    /// </summary>
    private bool wasDestroy = false;
    /// <summary>
    /// When true, Awake initializes the component and OnEnable starts the default animation, or the
    /// group's first set if no default name is given.
    /// </summary>
    public bool PlayOnEnable = true;

    public SpriteRenderer SpriteRendererToAnimate;
    public Animator SourceAnimator;
    /// <summary>
    /// StartAnimation uses this name when it is asked for an empty name, and any set with this name
    /// gets its IsDefaultAnimation flag set.
    /// </summary>
    public string DefaultAnimationName = string.Empty;
    /// <summary>
    /// When true, StopAnimation restarts DefaultAnimationName, so a finished one-shot or an emptied
    /// set falls back to the default.
    /// </summary>
    public bool PlayDefaultAnimationOnStop = false;
    public string TrimPrefixInNames = string.Empty;

    /// <summary>
    /// One key frame: the sprite to show and its time. Only the times of a set's first two key
    /// frames are read, to derive the frame delay.
    /// </summary>
    [System.Serializable]
    public class KeyFrameSet
    {
        public Sprite _sprite;
        public float _time;
    }

    /// <summary>
    /// Settings and playback state for one named animation. The fields hidden in the Inspector are
    /// runtime counters, reset by StartAnimation and StopCurrentAnimation.
    /// </summary>
    [System.Serializable]
    public class AnimationSet
    {
        [HideInInspector]
        public bool IsDefaultAnimation = false;
        public string AnimationName = string.Empty;
        /// <summary>
        /// Multiplies deltaTime for the frame delay and the loop delay, but not for DelayToStart.
        /// For example, a speed of 2 halves the real time each frame lasts.
        /// </summary>
        public float AnimationSpeed = 1f;
        public bool AnimateOnce = false;
        /// <summary>
        /// When the last frame has passed, the whole GameObject is destroyed. This is checked
        /// before any queued next animation or AnimateOnce stop.
        /// </summary>
        public bool KillMyselfAfterFinish = false;

        /// <summary>
        /// True while the loop delay counts down after the last frame of a looping set.
        /// </summary>
        [HideInInspector]
        public bool WaitForNextLoop = false;
        /// <summary>
        /// Time left before the next frame is shown. It starts at 0, so the first frame appears on
        /// the first update.
        /// </summary>
        [HideInInspector]
        public float CurrentDelayBetweenFramesCounter = 0f;
        /// <summary>
        /// Unscaled seconds during which frame 0 is held before the frames advance. StartAnimation
        /// sets it from its delayToStart argument.
        /// </summary>
        [HideInInspector]
        public float DelayToStart = 0;
        /// <summary>
        /// Pause between repetitions of a looping set, counted in time scaled by AnimationSpeed.
        /// </summary>
        public float DelayBetweenLoops = 0;
        [HideInInspector]
        public float DelayBetweenLoopsCounter = 0;
        /// <summary>
        /// Duration of one frame, derived from the key frame times by
        /// UpdateDelayBetweenFramesCounter.
        /// </summary>
        [HideInInspector]
        public float CurrentDelayBetweenFrames = 1;
        public KeyFrameSet[] KeyFrames = new KeyFrameSet[0];
    }

    /// <summary>
    /// When true, Awake sets ReloadFromSourceAnimator so that the current group is rebuilt from the
    /// Animator's clips.
    /// </summary>
    public bool LoadOnAwakeFromSourceAnimator = false;
    /// <summary>
    /// One-shot request read by TryReloadFromSourceAnimator, which clears it whenever it was set.
    /// </summary>
    public bool ReloadFromSourceAnimator = false;

    /// <summary>
    /// Index of the next key frame to show. A value equal to the key frame count means the last
    /// frame has been shown.
    /// </summary>
    private int CurrentFrame = 0;

    /// <summary>
    /// A named collection of sets. It holds the set that is playing and a queued name to play after
    /// the current set ends.
    /// </summary>
    [System.Serializable]
    public class AnimationsGroup
    {
        public AnimationSet CurrentAnimationSet = null;

        public string GroupID = string.Empty;
        public List<AnimationSet> Animations = new List<AnimationSet>();
        /// <summary>
        /// Filled by SetNextAnimation and cleared by StartAnimation and StopAnimation.
        /// </summary>
        public string NextAnimationName = string.Empty;
    }

    public List<AnimationsGroup> AnimationsGroups = new List<AnimationsGroup>();

    /// <summary>
    /// Resolved from CurrentAnimationsGroupID by SetCurrentAnimationsGroup. A null value makes
    /// StartAnimation return without playing.
    /// </summary>
    private AnimationsGroup CurrentAnimationsGroup = null;
    public string CurrentAnimationsGroupID = string.Empty;

    /// <summary>
    /// Backing value of isPlaying. StartCurrentAnimation sets it, and the stop paths clear it.
    /// </summary>
    private bool DuringPlaying = false;

    bool WasFirstInitialize = false;

    /// <summary>
    /// The node is created once in Awake and reused for every add to and remove from the manager.
    /// IsInManager keeps it from being added twice or removed when it is absent.
    /// </summary>
    private bool IsInManager = false;
    private LinkedListNode<ELVONEXComplexSpriteAnimator> MeInManager;

    private bool ShowDebug = false;

    /// <summary>
    /// The group ID "#Random" picks a random group. IDs are compared with it by hash code, which is
    /// computed once.
    /// </summary>
    static int randomHash = "#Random".GetHashCode();

    void Awake()
    {
        // Built before Initialize and before any start, because StartAnimation adds this node to
        // the manager.
        MeInManager = new LinkedListNode<ELVONEXComplexSpriteAnimator>(this);

        if (PlayOnEnable && !WasFirstInitialize)
        {
            Initialize();
        }

        if (LoadOnAwakeFromSourceAnimator)
        {
            ReloadFromSourceAnimator = true;
        }

        // With an empty ID, the following call leaves the group untouched, so this clear settles
        // that case. With a non-empty ID, it also keeps the call from stopping a set that is
        // playing.
        CurrentAnimationsGroup = null;

        SetCurrentAnimationsGroup(CurrentAnimationsGroupID);
        TryReloadFromSourceAnimator();
    }

    /// <summary>
    /// Rebuilds the current group's set list from the Animator's clips. A loaded set is skipped
    /// when one already in the list matches it in name, settings and every key frame.
    /// </summary>
    private void TryReloadFromSourceAnimator()
    {
        if (ReloadFromSourceAnimator)
        {
            CurrentAnimationsGroup = null;

            // Re-resolves the group. An unknown ID falls back to the first group.
            if (CurrentAnimationsGroupID != string.Empty)
            {
                SetCurrentAnimationsGroup(CurrentAnimationsGroupID);
            }

            // With no group to fill, the request is dropped.
            if (CurrentAnimationsGroup == null)
            {
                ReloadFromSourceAnimator = false;
                return;
            }

            if(ShowDebug) Debug.Log("TryReloadFromSourceAnimator");
            
            if (SourceAnimator == null)
            {
                SourceAnimator = GetComponent<Animator>();
            }

            if (SourceAnimator && SourceAnimator.runtimeAnimatorController && SourceAnimator.runtimeAnimatorController.animationClips.Length > 0)
            {
                // Sets configured in the Inspector are discarded before the clips are read.
                CurrentAnimationsGroup.Animations.Clear();

                foreach (var anim_clip in SourceAnimator.runtimeAnimatorController.animationClips)
                {
                    AnimationSet new_anim_set = LoadAnimationSetFromClip(anim_clip);
                    if(new_anim_set != null)
                    {
                        // zgodne
                        bool ExistsInAnimationsGroup = false;
                        foreach(var item in CurrentAnimationsGroup.Animations)
                        {
                            // The loop-delay counter is part of the match, so sets equal in
                            // settings but differing in that counter are both kept.
                            if(item.AnimationName == new_anim_set.AnimationName &&
                                item.AnimateOnce == new_anim_set.AnimateOnce &&
                                item.AnimationSpeed == new_anim_set.AnimationSpeed &&
                                item.DelayBetweenLoops == new_anim_set.DelayBetweenLoops &&
                                item.DelayBetweenLoopsCounter == new_anim_set.DelayBetweenLoopsCounter)
                            {
                                bool KeyFramesDiffer = true;
                                if(item.KeyFrames.Length == new_anim_set.KeyFrames.Length)
                                {
                                    // When the frame counts differ, KeyFramesDiffer stays true,
                                    // so the clip is added.
                                    KeyFramesDiffer = false;
                                    for(int i = 0; i < item.KeyFrames.Length; i++)
                                    {
                                        if(item.KeyFrames[i]._sprite != new_anim_set.KeyFrames[i]._sprite ||
                                            item.KeyFrames[i]._time != new_anim_set.KeyFrames[i]._time)
                                        {
                                            KeyFramesDiffer = true;
                                            break;
                                        }
                                    }
                                }

                                if(!KeyFramesDiffer)
                                {
                                    ExistsInAnimationsGroup = true;
                                }
                            }
                        }

                        if(!ExistsInAnimationsGroup)
                        {
                            CurrentAnimationsGroup.Animations.Add(new_anim_set);
                        }
                    }
                }
            }

            ReloadFromSourceAnimator = false;
        }
    }

    // poniewaz asset przetwarzany przed zaladowaniem wszystkich klatek w animajce - use only for Editor
    public void RefreshForEditor()
    {
        TryReloadFromSourceAnimator();
    }

    void OnEnable()
    {
        // An empty name plays the default set, or the first set when neither a default name nor a
        // current set exists.
        if (PlayOnEnable)
        {
            StartAnimation();
        }
    }

    void OnDestroy()
    {
        wasDestroy = true;

        // Unregisters only while playing and while a world controller exists.
        if (isPlaying && CYEWorldController.Get()!=null && IsInManager)
        {
            ELVONEXSpriteAnimatorManager.Get().RemoveComplexSpriteAnimator(MeInManager);
            IsInManager = false;
        }
    }

    void OnApplicationQuit()
    {
        wasDestroy = true;
    }

    void OnDisable()
    {
        // Skips all work when no world controller exists, after OnDestroy or OnApplicationQuit, or
        // during a level load once the world controller has started.
        if (CYEWorldController.Get() == null || wasDestroy || 
            (Application.isLoadingLevel && CYEWorldController.Get().WasStart) )
            return;

        CurrentFrame = 0;

        StopAnimation();
        // The default animation that StopAnimation may have restarted is stopped too, so enabling
        // starts it afresh.
        StopCurrentAnimation();
        DuringPlaying = false;

        if(IsInManager)
        {
            ELVONEXSpriteAnimatorManager.Get().RemoveComplexSpriteAnimator(MeInManager);
            IsInManager = false;
        }
    }

    /// <summary>
    /// Fills in missing references from this GameObject and resolves the group.
    /// StartCurrentAnimation calls it if Awake did not.
    /// </summary>
    public void Initialize()
    {
        CurrentFrame = 0;

        if (SpriteRendererToAnimate == null)
        {
            // The cast yields null when the renderer is of another kind.
            SpriteRendererToAnimate = GetComponent<Renderer>() as SpriteRenderer;
        }

        if (SourceAnimator == null)
        {
            SourceAnimator = GetComponent<Animator>();
        }

        if(CurrentAnimationsGroup == null || CurrentAnimationsGroup.GroupID == string.Empty)
        {
            SetCurrentAnimationsGroup(CurrentAnimationsGroupID);
        }

        WasFirstInitialize = true;
    }

    //ustawienie animacji w kolejce
    public void SetNextAnimation(string animation_name = "")
    {
        // Queues the name only while a set other than the default is playing. When idle or during
        // the default animation, the name starts at once. A queued name plays after the current
        // set's last frame.
        if (isPlaying && CurrentAnimationsGroup != null && CurrentAnimationsGroup.CurrentAnimationSet != null && CurrentAnimationsGroup.CurrentAnimationSet.AnimationName != DefaultAnimationName )
        {
            CurrentAnimationsGroup.NextAnimationName = animation_name;
        }
        else
        {
            StartAnimation(animation_name);
        }
    }

    /// <summary>
    /// Decides whether to switch sets. For example, with "Walk" playing, a request for "Walk"
    /// changes nothing unless forceRestart is set, so the counters and frame are kept. An empty
    /// request while a set is playing also changes nothing. A request for a name no set has leaves
    /// the current set playing.
    /// </summary>
    public void StartAnimation(string animation_name = "", float delayToStart = 0, bool forceRestart = false)
    {
        if(ShowDebug)Debug.Log("StartAnimation: "+animation_name + " at "+transform.position);

        if (CurrentAnimationsGroup != null)
        {
            // A direct start drops any queued name.
            CurrentAnimationsGroup.NextAnimationName = string.Empty;
        }

        if (CurrentAnimationsGroup == null)
        {
            if(AnimationsGroups.Count <= 0)
                return;

            if (CurrentAnimationsGroupID != string.Empty)
            {
                SetCurrentAnimationsGroup(CurrentAnimationsGroupID);
            }
        }

        if (CurrentAnimationsGroup == null)
            return;

        if(animation_name == string.Empty && DefaultAnimationName != string.Empty)
        {
            animation_name = DefaultAnimationName;
        }

        bool shouldChangeAnimation = false;
        bool startDefault = false;

        // A set only counts as playing when it is present and has a non-empty name.
        bool animationValid = (CurrentAnimationsGroup.CurrentAnimationSet != null && CurrentAnimationsGroup.CurrentAnimationSet.AnimationName != string.Empty);
        if (animation_name == string.Empty && !animationValid)
        {
            shouldChangeAnimation = true;
            startDefault = true;
        }
        else if (animation_name != string.Empty && animationValid)
        {
            if (CurrentAnimationsGroup.CurrentAnimationSet.AnimationName == animation_name)
            {
                shouldChangeAnimation = false;
            }
            else
            {
                shouldChangeAnimation = true;
            }
        }

        if(ShowDebug) Debug.Log("shouldChangeAnimation " + shouldChangeAnimation);

        if (forceRestart || shouldChangeAnimation || (!animationValid && (startDefault|| animation_name!=string.Empty)))
        {
            foreach (var item in CurrentAnimationsGroup.Animations)
            {
                if (item != null)
                {
                    // With startDefault, the first non-null set in the list is taken; otherwise
                    // the first set with the requested name is taken.
                    if (startDefault || item.AnimationName == animation_name)
                    {
                        // Registers with the manager only when moving from no set. Switching sets
                        // while registered keeps the existing registration.
                        if (CurrentAnimationsGroup.CurrentAnimationSet == null || CurrentAnimationsGroup.CurrentAnimationSet.AnimationName == string.Empty)
                        {
                            if (!IsInManager)
                            {
                                ELVONEXSpriteAnimatorManager.Get().AddComplexSpriteAnimator(MeInManager);
                                IsInManager = true;
                            }
                        }

                        CurrentAnimationsGroup.CurrentAnimationSet = item;
                        CurrentAnimationsGroup.CurrentAnimationSet.IsDefaultAnimation = (item.AnimationName == DefaultAnimationName);

                        if (ShowDebug) Debug.Log("CurrentAnimationsGroup.CurrentAnimationSet.AnimationName " + CurrentAnimationsGroup.CurrentAnimationSet.AnimationName);

                        CurrentAnimationsGroup.CurrentAnimationSet.WaitForNextLoop = false;
                        CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter = 0;

                        CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFramesCounter = 0;
                        CurrentAnimationsGroup.CurrentAnimationSet.DelayToStart = delayToStart;
                        // Derives the frame delay from the first two key frame times. For example,
                        // times 0 and 0.1 give 0.1 s per frame.
                        UpdateDelayBetweenFramesCounter(0);
                        CurrentFrame = 0;
                        // Sets DuringPlaying only if it was false. A component that is already
                        // playing carries on with the new set.
                        StartCurrentAnimation();
                        break;
                    }
                }
            }
        }
    }

    public void StopAnimation()
    {
        if (CurrentAnimationsGroup != null)
        {
            CurrentAnimationsGroup.NextAnimationName = string.Empty;
        }

        StopCurrentAnimation();

        DuringPlaying = false;

        // Because the default is restarted here, every stop from UpdateAnimation (AnimateOnce end,
        // empty key frames, not playing) falls back to the default set when this option is on.
        if (PlayDefaultAnimationOnStop && DefaultAnimationName != string.Empty)
        {
            StartAnimation(DefaultAnimationName);
        }
    }

    /// <summary>
    /// Calls Initialize lazily, then marks the component playing only if a named set is present.
    /// </summary>
    private void StartCurrentAnimation()
    {
        if(ShowDebug)Debug.Log("StartCurrentAnimation");
        if (!WasFirstInitialize)
        {
            Initialize();
        }

        if (!isPlaying &&
            CurrentAnimationsGroup != null && CurrentAnimationsGroup.CurrentAnimationSet != null && CurrentAnimationsGroup.CurrentAnimationSet.AnimationName != string.Empty)
        {
            DuringPlaying = true;
        }
    }

    /// <summary>
    /// Does nothing unless isPlaying. It leaves DuringPlaying as it is, so the callers clear it
    /// afterwards.
    /// </summary>
    private void StopCurrentAnimation()
    {
        if (isPlaying)
        {
            if (IsInManager)
            {
                ELVONEXSpriteAnimatorManager.Get().RemoveComplexSpriteAnimator(MeInManager);
                IsInManager = false;
            }

            if (CurrentAnimationsGroup != null && CurrentAnimationsGroup.CurrentAnimationSet != null && CurrentAnimationsGroup.CurrentAnimationSet.AnimationName != string.Empty)
            {
                CurrentAnimationsGroup.CurrentAnimationSet.WaitForNextLoop = false;
                CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter = 0;
                CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFramesCounter = 0;
                // Clearing the set makes the next StartAnimation register with the manager again.
                CurrentAnimationsGroup.CurrentAnimationSet = null;
            }
        }
    }

    /// <summary>
    /// One tick of playback. The steps run in order: validity checks, the queued name during the
    /// default, the loop wait, end-of-frames handling, the start delay, then frame advance.
    /// </summary>
    public void UpdateAnimation()
    {
        if (!isPlaying)
        {
            StopAnimation();
            return;
        }

        if (CurrentAnimationsGroup == null)
        {
            StopCurrentAnimation();
            return;
        }

        if (CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames.Length <= 0)
        {
            StopAnimation();
            return;
        }

        // A name queued while the default plays interrupts it at once rather than waiting for the
        // default loop to end.
        if (CurrentAnimationsGroup.CurrentAnimationSet.IsDefaultAnimation && CurrentAnimationsGroup.NextAnimationName != string.Empty && CurrentAnimationsGroup.NextAnimationName.Equals(DefaultAnimationName) == false)
        {
            StartAnimation(CurrentAnimationsGroup.NextAnimationName);
            return;
        }

        if (CurrentAnimationsGroup.CurrentAnimationSet.WaitForNextLoop)
        {
            // When a wait ends, the counter is preloaded with the next delay minus the overshoot.
            // For example, with a delay of 0.5 and a counter that reaches -0.05, 0.45 is kept,
            // which is why the end-of-loop step adds the delay only when the counter is not
            // positive.
            CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter -= Time.deltaTime * CurrentAnimationsGroup.CurrentAnimationSet.AnimationSpeed;

            if (CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter <= 0)
            {
                CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter += CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoops;
                CurrentAnimationsGroup.CurrentAnimationSet.WaitForNextLoop = false;
            }
            else
            {
                return;
            }
        }

        // At the end of the frames, the checks run in a fixed order: self-destruction, then a
        // queued name, then the AnimateOnce stop, then looping.
        if (CurrentFrame >= CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames.Length)
        {
            if (CurrentAnimationsGroup.CurrentAnimationSet.KillMyselfAfterFinish)
            {
                Destroy(gameObject);
                return;
            }

            if (CurrentAnimationsGroup.NextAnimationName != string.Empty)
            {
                StartAnimation(CurrentAnimationsGroup.NextAnimationName);
                return;
            }

            if (CurrentAnimationsGroup.CurrentAnimationSet.AnimateOnce)
            {
                StopAnimation();
                return;
            }

            // Loops back to frame 0 but waits for the loop delay first. With DelayBetweenLoops 0,
            // the wait clears and the frame advances on the next update.
            CurrentFrame = 0;
            CurrentAnimationsGroup.CurrentAnimationSet.WaitForNextLoop = true;
            if (CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter <= 0)
            {
                CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoopsCounter += CurrentAnimationsGroup.CurrentAnimationSet.DelayBetweenLoops;
            }
        }
        else {
            // Holds frame 0 for DelayToStart unscaled seconds and shows its sprite meanwhile.
            if (CurrentAnimationsGroup.CurrentAnimationSet.DelayToStart > 0)
            {
                CurrentFrame = 0;

                if (SpriteRendererToAnimate && SpriteRendererToAnimate.sprite != CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[CurrentFrame]._sprite)
                    SpriteRendererToAnimate.sprite = CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[CurrentFrame]._sprite;

                CurrentAnimationsGroup.CurrentAnimationSet.DelayToStart -= Time.deltaTime;
                if (CurrentAnimationsGroup.CurrentAnimationSet.DelayToStart <= 0)
                {
                    CurrentAnimationsGroup.CurrentAnimationSet.DelayToStart = 0; 
                }
                else
                {
                    return;
                }
            }

            // Overshoot carries over. For example, with a delay of 0.1 and updates of 0.04 s: 0
            // becomes -0.04 + 0.1 = 0.06 and shows frame 0, then 0.02 waits, then -0.02 + 0.1 =
            // 0.08 shows frame 1.
            CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFramesCounter -= Time.deltaTime * CurrentAnimationsGroup.CurrentAnimationSet.AnimationSpeed;

            if (CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFramesCounter <= 0)
            {
                CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFramesCounter += CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFrames;
            }
            else
            {
                return;
            }

            // A null key frame or sprite leaves the previous sprite on screen but still uses up
            // its slot in time.
            if (CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[CurrentFrame] == null || CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[CurrentFrame]._sprite == null)
            {
            }
            else if (SpriteRendererToAnimate && SpriteRendererToAnimate.sprite != CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[CurrentFrame]._sprite)
                SpriteRendererToAnimate.sprite = CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[CurrentFrame]._sprite;

            CurrentFrame++;
            UpdateDelayBetweenFramesCounter(CurrentFrame);
        }
    }

    /// <summary>
    /// Acts only for index 0. The delay becomes the second key frame time minus the first, so times
    /// 0, 0.1 and 0.3 give 0.1 s for every frame. With a single key frame the delay is 0, and a
    /// frame advances on each update.
    /// </summary>
    private void UpdateDelayBetweenFramesCounter(int current_frame)
    {
        if(CurrentAnimationsGroup == null)
        {
            return;
        }

        if (current_frame == 0 && current_frame < CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames.Length)
        {
            float cur_frame_time = CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[current_frame]._time;
            float next_frame_time = cur_frame_time;

            if (current_frame + 1 < CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames.Length)
            {
                next_frame_time = CurrentAnimationsGroup.CurrentAnimationSet.KeyFrames[current_frame + 1]._time;
            }

            CurrentAnimationsGroup.CurrentAnimationSet.CurrentDelayBetweenFrames = next_frame_time - cur_frame_time;
        }
    }

    public bool isPlaying
    {
        get
        {
            return DuringPlaying;
        }
    }

    public AnimationSet LoadAnimationSetFromClip(AnimationClip source_clip)
    {
        AnimationSet new_anim_set = null;

        if (source_clip)
        {
        }

        return new_anim_set;
    }

    /// <summary>
    /// Returns null when no group or set is active, or when the set's name is empty.
    /// </summary>
    public AnimationSet GetCurrentAnimationSet()
    {
        if (CurrentAnimationsGroup != null && CurrentAnimationsGroup.CurrentAnimationSet != null && CurrentAnimationsGroup.CurrentAnimationSet.AnimationName != string.Empty)
        {
            return CurrentAnimationsGroup.CurrentAnimationSet;
        }

        return null;
    }

    /// <summary>
    /// Resolves an ID to a group: "#Random" picks any group, an exact GroupID match wins, and an
    /// unknown ID falls back to the first group. The stored ID is then replaced by the chosen
    /// group's own; for example, groups "A" and "B" with ID "C" yield group "A" and ID "A". An
    /// empty ID only clears the stored ID and leaves the group as it was.
    /// </summary>
    public void SetCurrentAnimationsGroup(string groupID)
    {
        if (groupID != string.Empty)
        {
            // Switching groups stops what the old group plays, so nothing is left playing without
            // a set.
            if (CurrentAnimationsGroup != null && groupID != CurrentAnimationsGroup.GroupID)
            {
                StopCurrentAnimation();
                DuringPlaying = false;
            }

            CurrentAnimationsGroupID = groupID;
            CurrentAnimationsGroup = null;

            if (AnimationsGroups.Count > 0 && CurrentAnimationsGroupID.GetHashCode() == randomHash)
            {
                // The upper bound of the integer Random.Range is exclusive, so any index from 0 to
                // Count - 1 can be picked.
                CurrentAnimationsGroup = AnimationsGroups[Random.Range(0, AnimationsGroups.Count)];
                CurrentAnimationsGroupID = CurrentAnimationsGroup.GroupID;
                return;
            }

            for (int i = 0; i < AnimationsGroups.Count; i++)
            {
                if (AnimationsGroups[i].GroupID == CurrentAnimationsGroupID)
                {
                    CurrentAnimationsGroup = AnimationsGroups[i];
                    return;
                }
            }

            if (CurrentAnimationsGroup == null && AnimationsGroups.Count > 0)
            {
                CurrentAnimationsGroup = AnimationsGroups[0];
                CurrentAnimationsGroupID = CurrentAnimationsGroup.GroupID;
                return;
            }
        }

        // Also reached with a non-empty ID and no groups, which leaves the group null.
        CurrentAnimationsGroupID = string.Empty;
    }
}
