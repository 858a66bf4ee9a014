using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioTests : SceneTest
{
    [Fact]
    public void MusicPlaysAndTheClockCountsBeatsUpToThePunishGate()
    {
        RunTo(1.25f);
        AudioManager audio = scene.audio;
        Assert.True(audio.IsPlaying);
        Assert.Equal(2, audio.CurrentBeat);
        Assert.Equal(2, audio.CurrentBeatInPhrase);
        Assert.InRange(audio.BeatProgress, 0.5f, 0.54f);
        Assert.InRange(audio.PhraseProgress, 0.625f, 0.635f);
        Assert.Equal(3, audio.BeatsPassed);

        audio.audioOffset = 500f;
        EngineLoop.RunFrame();
        Assert.Equal(3, audio.CurrentBeat);

        RunTo(7f);
        Assert.False(audio.CanPunish);
        RunTo(7.5f);
        Assert.True(audio.CanPunish);
    }

    [Fact]
    public void BeatEventsFollowTheActionBeats()
    {
        var triggered = new List<int>();
        var prepared = new List<int>();
        var windows = new List<int>();
        AudioManager.OnBeatTriggered += triggered.Add;
        AudioManager.OnPrepareNextMove += prepared.Add;
        AudioManager.OnBeatWindowChanged += windows.Add;

        RunTo(2.01f);

        Assert.Equal(new[] { 0, 2, 0 }, triggered);
        Assert.Equal(new[] { 2, 0, 2 }, prepared);
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, windows);

        GameScene.Set(scene.audio, "beatsInPhrase", 8); // beats 4 to 7 of the phrase are past activeActionBeats
        triggered.Clear();
        RunTo(5.01f);
        Assert.Equal(new[] { 0, 2 }, triggered);
    }

    [Fact]
    public void ALongHitchTriggersOnlyTheLastBeatAndALoopItsFirstBeat()
    {
        EngineLoop.RunFrame();
        var triggered = new List<int>();
        AudioManager.OnBeatTriggered += triggered.Add;

        scene.audio.SetMusicPitch(183f); // the next frame plays 3.05 s: beats 1 to 6
        EngineLoop.RunFrame();
        Assert.Equal(7, scene.audio.BeatsPassed);
        Assert.Equal(new[] { 2 }, triggered);

        scene.audio.SetMusicPitch(-183f); // the timeline loops back to beat 0
        EngineLoop.RunFrame();
        Assert.Equal(new[] { 2 }, triggered);
        scene.audio.SetMusicPitch(1f);
        EngineLoop.RunFrame();
        Assert.Equal(new[] { 2, 0 }, triggered);
        Assert.Equal(8, scene.audio.BeatsPassed);
    }

    [Fact]
    public void JudgesTheOffsetToTheNearestActionBeat()
    {
        Freeze();
        var expected = new (float ms, ActionWindow window)[]
        {
            (1049f, ActionWindow.Perfect), (951f, ActionWindow.Perfect),
            (1051f, ActionWindow.Good), (851f, ActionWindow.Good),
            (1151f, ActionWindow.Bad), (751f, ActionWindow.Bad),
            (500f, ActionWindow.Miss), // beat 1 is no action beat
            (-300f, ActionWindow.Miss), // before the song
        };
        foreach ((float ms, ActionWindow window) in expected)
        {
            SongAt(ms);
            Assert.Equal(window, scene.audio.GetCurrentWindow());
            Assert.Equal(window != ActionWindow.Miss, scene.audio.IsInActionWindow());
            Assert.Equal(window >= ActionWindow.Good, scene.audio.IsInWindowOrBetter(ActionWindow.Good));
        }
    }

    [Fact]
    public void BeatPhaseRunsFromOneActionBeatToTheNext()
    {
        Freeze();
        SongAt(500f);
        Assert.Equal(0.5f, Shader.GetGlobalFloat("_BeatPhase01"), 0.001f);
        SongAt(1750f); // from beat 2 to beat 0 of the next phrase
        Assert.Equal(0.75f, Shader.GetGlobalFloat("_BeatPhase01"), 0.001f);

        scene.audio.StopMusic();
        EngineLoop.RunFrame();
        Assert.Equal(0f, Shader.GetGlobalFloat("_BeatPhase01"));
    }

    [Fact]
    public void MusicControlsSetTheFmodParameters()
    {
        EngineLoop.RunFrame();
        AudioManager audio = scene.audio;
        audio.BPM = 140f;
        Assert.Equal(140f, MusicParameter("bpm"));
        Assert.Equal(0f, MusicParameter("music_state"));
        audio.MusicStateValue = MusicState.Theme;
        Assert.Equal(1f, MusicParameter("music_state"));
        audio.SetMusicState(0f);
        EngineLoop.RunFrame();
        Assert.Equal(0f, MusicParameter("music_state"));
        audio.SetMusicBossGauge(5f);
        Assert.Equal(2f, MusicParameter("music_boss_gauge"));

        float start = audio.SongPosition;
        audio.SetMusicPitch(2f);
        Frames(0.5f);
        Assert.Equal(1f, audio.SongPosition - start, 0.05f);

        audio.StopMusic();
        Assert.False(audio.IsPlaying);
    }

    [Fact]
    public void EachSoundEffectStartsItsEventOnce()
    {
        AudioManager audio = scene.audio;
        string[] lines = Output(() =>
        {
            audio.PlayUIHover();
            audio.PlayUISelect();
            audio.PlayUIFouet();
            audio.PlayKillTarget();
            audio.PlayGodSHot();
            audio.PlayDash();
            audio.PlayMoveWrong();
            audio.PlayGameWin();
            audio.PlayGameOver();
            scene.events.sfx_dash = default;
            audio.PlayDash();
        });

        Assert.Equal(new[]
        {
            "FMOD: event:/SFX/UIHover", "FMOD: event:/SFX/UIConfirm", "FMOD: event:/SFX/UIFouet",
            "FMOD: event:/SFX/KillTarget", "FMOD: event:/SFX/GodShot", "FMOD: event:/SFX/Dash",
            "FMOD: event:/SFX/MoveWrong", "FMOD: event:/SFX/GameWin", "FMOD: event:/SFX/GameOver",
            "Warning: EventReference is null!",
        }, lines);
    }

    [Fact]
    public void WaveformTraceWritesTheSmoothedLevelAtThePhrasesProgress()
    {
        FMOD.DSP.level = 0.5f;
        try
        {
            RunTo(0.6f);
        }
        finally
        {
            FMOD.DSP.level = 0f;
        }

        float[] trace = scene.audio.WaveformTrace;
        int bar = (int)(scene.audio.PhraseProgress * scene.audio.WaveformBars);
        Assert.Equal(0.5f * 0.3f, trace[bar], 0.001f);
        Assert.Equal(0f, trace[bar + 1]);
    }

    [Fact]
    public void CalibrationAveragesTheLastTapsIntoTheAudioOffset()
    {
        Freeze();
        scene.calibration.minimumTaps = 2;
        SongAt(-40f); // the song stands 40 ms before beat 0
        Press("space");
        Assert.Equal(-40f, scene.audio.audioOffset); // not calibrating yet

        Press("enter");
        Press("space");
        Press("space");
        Assert.Equal(40f, scene.audio.audioOffset, 0.01f);

        Press("space"); // now 40 ms after the beat: the last two taps average to 0
        Assert.Equal(0f, scene.audio.audioOffset, 0.01f);
    }
}
