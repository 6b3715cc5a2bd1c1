/*
 * Loads animation records from the first sheet of the config spreadsheet when the singleton is
 * built, storing each by id in one shared dictionary. Each record parses a space-separated sound
 * list and a list of work-effect frames. Callers resolve a record by trying ids from most to least
 * specific. They then ask which sounds or work-effect events fall in a half-open frame range. Load
 * clears the dictionary first, so calling it again replaces every record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : Singleton<AnimationManager> {

    public class AnimationData {
        private bool _looped;
        private Dictionary<int, List<string>> _soundsOnFrame = new Dictionary<int, List<string>>();
        private List<string> _soundsLooping = new List<string>();
        private List<int> _workEffectEvents = new List<int>();

        /// <summary>
        /// A looped record keeps every token as a looping sound. Otherwise tokens pair up as a
        /// frame followed by a sound name, so "10 step 15 thud" maps frame 5 to step and frame 7 to
        /// thud. An unpaired trailing token is dropped because the loop steps by two from index 1.
        /// </summary>
        public AnimationData(string sounds, string looped, string workEffectEvent) {
            _looped = Utils.ToBool(looped);
            string[] frames = sounds.Split(new [] { " " }, StringSplitOptions.RemoveEmptyEntries);

            if (Looped) {
                _soundsLooping.AddRange(frames);
            } else {
                for (int i = 1; i < frames.Length; i += 2) {
                    int frame = Utils.ToInt(frames[i - 1]);
                    // Integer division halves the frame and rounds down, so 15 becomes 7.
                    frame = frame / 2;
                    if (!_soundsOnFrame.ContainsKey(frame)) {
                        _soundsOnFrame[frame] = new List<string>();
                    }
                    _soundsOnFrame[frame].Add(frames[i]);
                }
            }

            // Work-effect frames are stored as given, without the halving applied to sound frames.
            frames = workEffectEvent.Split(new [] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in frames) {
                _workEffectEvents.Add(Utils.ToInt(str));
            }
        }

        public Dictionary<int, List<string>> SoundsOnFrame {
            get { return _soundsOnFrame; }
        }

        public List<string> SoundsLooping {
            get { return _soundsLooping; }
        }

        public bool Looped {
            get { return _looped; }
        }

        public List<int> WorkEffectEvents {
            get { return _workEffectEvents; }
        }
    }

    protected string _source = "config/animationManager";
    protected Dictionary<string, AnimationData> _data = new Dictionary<string, AnimationData>();

    private AnimationManager()
        : base() {
        Load();
    }

    public AnimationData GetById(string id) {
        return _data.ContainsKey(id) ? _data[id] : null;
    }

    public void Load() {
        _data.Clear();
        List<List<string>> data = Utils.ReadSpreadsheet(_source)[0];

        // The first row is a header.
        int linesToSkip = 1;
        foreach (List<string> line in data) {
            if (linesToSkip-- > 0) {
                continue;
            }

            if (line.Count < 4) {
                continue;
            }

            string id = line[0];
            // An empty id ends loading, so rows after it are ignored.
            if (id == string.Empty) {
                break;
            }

            // Dictionary.Add throws if the same id appears twice.
            _data.Add(id, new AnimationData(line[1], line[2], line[3]));
        }
    }

    /// <summary>
    /// The first hit wins. For actor "A", anim "B" and target "C" the ids tried are "A_B_C", then
    /// "B_C", then "A_B", then "B". Without an anim name the result is null.
    /// </summary>
    public AnimationData GetAnimationData(string animName, string actorName, string targetName) {
        bool hasActor = !string.IsNullOrEmpty(actorName);
        bool hasAnim = !string.IsNullOrEmpty(animName);
        bool hasTarget = !string.IsNullOrEmpty(targetName);

        AnimationData data = null;
        //try getting from specifity
        if (hasActor && hasAnim && hasTarget) {
            data = GetById(actorName + "_" + animName + "_" + targetName);
        }

        //try action+target
        if (data == null && hasAnim && hasTarget) {
            data = GetById(animName + "_" + targetName);
        }

        //try actor+action
        if (data == null && hasActor && hasAnim) {
            data = GetById(actorName + "_" + animName);
        }

        //try action
        if (data == null && hasAnim) {
            data = GetById(animName);
        }

        return data;
    }

    public List<string> GetSoundsToPlay(AnimationData animData, int frameFrom, int frameTo) {
        List<string> results = new List<string>();
        if (animData == null) {
            return results;
        }

        foreach (KeyValuePair<int, List<string>> kvp in animData.SoundsOnFrame) {
            // The range includes frameFrom and excludes frameTo, so calls over adjacent ranges
            // never report the same frame twice.
            if (frameFrom <= kvp.Key && kvp.Key < frameTo) {
                results.AddRange(kvp.Value);
            }
        }

        return results;
    }

    public bool ShouldTriggerWorkEffectEvent(AnimationData animData, int frameFrom, int frameTo) {
        return animData.WorkEffectEvents.Exists((int f) => {
            return (frameFrom <= f && f < frameTo);
        });
    }
}
