// Stand-in for FMOD Studio and its Unity integration (not the audio engine): just what AudioManager calls.
// Nothing is heard. An event's timeline runs on the engine stand-in's unscaled clock, each event that starts
// prints one line with its path, and the meter reads silence unless the host sets DSP.level.
using System;
using System.Collections.Generic;
using FMOD.Studio;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND, ERR_NOTREADY }

    public struct DSP_METERING_INFO
    {
        public int numchannels;
        public float[] rmslevel;
    }

    public struct ChannelGroup
    {
        public RESULT getDSP(int index, out DSP dsp)
        {
            dsp = new DSP { handle = new object() };
            return RESULT.OK;
        }
    }

    public struct DSP
    {
        // The stand-in's own: the RMS level that every meter reads, on each of two channels.
        public static float level;

        internal object handle;
        bool metering;

        public RESULT setMeteringEnabled(bool inputEnabled, bool outputEnabled)
        {
            metering = outputEnabled;
            return RESULT.OK;
        }

        public RESULT getMeteringInfo(IntPtr inputInfo, out DSP_METERING_INFO outputInfo)
        {
            outputInfo = new DSP_METERING_INFO { numchannels = metering ? 2 : 0, rmslevel = new[] { level, level } };
            return RESULT.OK;
        }

        public bool hasHandle() => handle != null;

        public RESULT release()
        {
            handle = null;
            return RESULT.OK;
        }
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventInstance
    {
        class Playback
        {
            public string path;
            public bool released;
            public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
            public float pitch = 1f;
            public float positionMs;
            public float since;
            public readonly Dictionary<string, float> parameters = new();

            // Milliseconds played: since the last start or pitch change, at that pitch.
            public float Position => state == PLAYBACK_STATE.PLAYING ? positionMs + (UnityEngine.Time.unscaledTime - since) * 1000f * pitch : positionMs;
        }

        readonly Playback playback;

        internal EventInstance(string path) => playback = new Playback { path = path };

        RESULT Result => isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;

        public bool isValid() => playback is { released: false };

        /// <summary>
        /// Here the event is PLAYING at once and its timeline starts now; FMOD Studio queues a
        /// start and applies it on the next system update.
        /// </summary>
        public RESULT start()
        {
            if (!isValid()) return Result;
            playback.state = PLAYBACK_STATE.PLAYING;
            playback.positionMs = 0f;
            playback.since = UnityEngine.Time.unscaledTime;
            Console.WriteLine("FMOD: " + playback.path);
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored: the state becomes STOPPED at once and the position freezes, unlike
        /// FMOD, where ALLOWFADEOUT lets fade-outs play first.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return Result;
            playback.positionMs = playback.Position;
            playback.state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>
        /// The handle turns invalid at once, even while playing; FMOD destroys a released instance
        /// only after it has stopped.
        /// </summary>
        public RESULT release()
        {
            if (!isValid()) return Result;
            playback.released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? playback.state : PLAYBACK_STATE.STOPPED;
            return Result;
        }

        public RESULT getTimelinePosition(out int position)
        {
            position = isValid() ? (int)playback.Position : 0;
            return Result;
        }

        public RESULT setPitch(float pitch)
        {
            if (!isValid()) return Result;
            playback.positionMs = playback.Position;
            playback.since = UnityEngine.Time.unscaledTime;
            playback.pitch = pitch;
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value)
        {
            if (isValid()) playback.parameters[name] = value;
            return Result;
        }

        // A parameter never set is not found, and reads 0.
        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            return isValid() && playback.parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getChannelGroup(out ChannelGroup group)
        {
            group = default;
            return isValid() && playback.state == PLAYBACK_STATE.PLAYING ? RESULT.OK : RESULT.ERR_NOTREADY;
        }
    }
}

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public string Path;

        public bool IsNull => string.IsNullOrEmpty(Path);
    }

    public static class RuntimeManager
    {
        /// <summary>
        /// Any path gives a working instance here, whereas the FMOD Unity integration throws when
        /// the event is not found.
        /// </summary>
        public static EventInstance CreateInstance(EventReference eventReference) => new(eventReference.Path);
    }
}
