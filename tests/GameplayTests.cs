using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : SceneTest
{
    [Fact]
    public void BackgroundFadesFromDarkToLightOverThePunishGate()
    {
        Freeze();
        SongAt(4000f); // beat 8 of 16
        Assert.Equal(0.6f, scene.background.color.r, 0.001f);

        scene.audio.StopMusic();
        EngineLoop.RunFrame();
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 1f), scene.background.color);
    }

    [Fact]
    public void CameraDriftsTowardTheMouseAndBack()
    {
        Input.mousePosition = new Vector3(Screen.width, Screen.height / 2f, 0f);
        Frames(1f);
        Assert.Equal(1f, scene.cameraTransform.localPosition.x, 0.05f);
        Assert.Equal(0f, scene.cameraTransform.localPosition.y, 0.001f);
        Assert.Equal(-10f, scene.cameraTransform.localPosition.z);

        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Frames(1f);
        Assert.Equal(0f, scene.cameraTransform.localPosition.x, 0.05f);
    }

    [Fact]
    public void DancersShowTheNextMoveAndTakeItOnTheBeat()
    {
        EngineLoop.RunFrame();
        List<Dancer> dancers = scene.group.dancers;
        Assert.InRange(dancers.Count, 4, 9);
        DanceMove move = scene.group.nextMove;
        Assert.All(dancers, dancer => Assert.Equal((float)move, dancer.arrowMaterial.GetFloat("_DIRECTION")));
        Assert.Single(dancers, dancer => dancer.GetComponent<SpriteRenderer>().color == Color.purple);
        Vector2[] before = dancers.Select(dancer => dancer.targetPosition).ToArray();

        RunTo(1.3f); // beat 2 at 1 s
        Vector2 step = move switch { DanceMove.Up => Vector2.up, DanceMove.Down => Vector2.down, DanceMove.Left => Vector2.left, _ => Vector2.right };
        for (int i = 0; i < dancers.Count; i++)
        {
            Assert.Equal(before[i] + step, dancers[i].targetPosition);
            Assert.True(Vector2.Distance(dancers[i].transform.localPosition, dancers[i].targetPosition) < 0.1f);
        }
        int[] orders = dancers.OrderBy(dancer => dancer.transform.position.y).Select(dancer => dancer.GetComponent<SpriteRenderer>().sortingOrder).ToArray();
        Assert.Equal(orders.OrderByDescending(order => order), orders);

        scene.group.transform.position = new Vector3(20f, 10f, 0f); // a floor away from the origin
        scene.group.Initialize(4);
        Assert.All(scene.group.dancers, dancer =>
        {
            Assert.InRange(dancer.transform.position.x, 17.2f, 22.8f);
            Assert.InRange(dancer.transform.position.y, 8.5f, 11.5f);
        });
    }

    [Fact]
    public void AStrayDancerMakesTheGroupMoveBackOntoTheFloor()
    {
        scene.group.dancers[0].targetPosition = new Vector2(10f, 0f);
        EngineLoop.RunFrame();
        Assert.Equal(DanceMove.Left, scene.group.nextMove);
    }

    [Fact]
    public void MovesAreJudgedByTimingAndDirection()
    {
        Freeze();
        SongAt(1010f); // beat 2, an action beat
        var moves = new List<ActionWindow>();
        PlayerController.onPlayerMove += moves.Add;
        DanceMove move = scene.group.currentMove;

        Press(KeyFor(move));
        Press(KeyFor(move)); // one move a beat
        Frames(0.3f);
        Assert.Equal(new[] { ActionWindow.Perfect }, moves);
        Assert.Equal(9f, Get<float>(scene.player, "dashCharge")); // 6 to start, 3 for a perfect move
        Assert.Equal(1f, scene.player.GetPrecision01());
        Assert.True(Vector2.Distance(Vector2.zero, scene.player.transform.position) > 0.9f);

        SongAt(1500f);
        SongAt(2000f); // beat 3 passed without a move
        Press(KeyFor(scene.group.currentMove == DanceMove.Up ? DanceMove.Down : DanceMove.Up));
        SongAt(2500f); // between action beats
        Press(KeyFor(scene.group.currentMove));
        Assert.Equal(new[] { ActionWindow.Perfect, ActionWindow.Miss, ActionWindow.Wrong, ActionWindow.Miss }, moves);
        Assert.Equal(1f / 3f, scene.player.GetPrecision01(), 0.001f);

        scene.database.dashEnabled = false; // a timed move still counts for precision
        SongAt(3010f);
        Press(KeyFor(scene.group.currentMove));
        Assert.Equal(0.5f, scene.player.GetPrecision01(), 0.001f);
    }

    [Fact]
    public void APlayerMoveThatWouldLeaveTheFloorIsRefused()
    {
        scene.player.transform.position = new Vector3(3.2f, 0f, 0f);
        Freeze();
        SongAt(1000f);
        Press("rightArrow");
        Frames(0.3f);
        Assert.Equal(3.2f, scene.player.transform.position.x);

        SongAt(1500f);
        Press("leftArrow");
        Frames(0.3f);
        Assert.True(scene.player.transform.position.x < 2.4f);
    }

    [Fact]
    public void DashKillsTheTargetUntilTheLastDancer()
    {
        var targets = new List<Dancer>();
        bool lastKilled = false;
        PlayerController.onTargetChanged += targets.Add;
        PlayerController.onLastDancerKilled += () => lastKilled = true;
        EngineLoop.RunFrame();
        int count = scene.group.dancers.Count;
        Dancer target = targets[0];
        Vector2 at = target.transform.position;

        string[] sounds = Output(() =>
        {
            Press("leftShift");
            Frames(0.6f);
        });
        Assert.Equal(new[] { "FMOD: event:/SFX/Dash", "FMOD: event:/SFX/KillTarget" }, sounds.Where(line => line.StartsWith("FMOD")));
        Assert.True(target == null);
        Assert.Equal(at, (Vector2)scene.player.transform.position);
        Assert.Equal(1, scene.player.GetEnnemyKilled());
        Assert.Equal(2, targets.Count);
        Assert.Equal(Color.purple, targets[1].GetComponent<SpriteRenderer>().color);

        scene.database.dashSkill.dashCost = 0f;
        for (int i = 1; i < count; i++)
        {
            Assert.False(lastKilled);
            Press("leftShift");
            Frames(0.6f);
        }
        Assert.True(lastKilled);
        Assert.Equal(count, scene.player.GetEnnemyKilled());
    }

    [Fact]
    public void NoDashWithoutEnoughCharge()
    {
        scene.database.dashSkill.startingCharge = 2f;
        EngineLoop.RunFrame();
        Vector3 start = scene.player.transform.position;
        Press("leftShift");
        Frames(0.6f);
        Assert.Equal(start, scene.player.transform.position);
        Assert.Equal(0, scene.player.GetEnnemyKilled());
    }

    [Fact]
    public void SkillsAreUsableFromOneBeatProgressAndExpireAtTwo()
    {
        var added = new List<SkillData>();
        var consumed = new List<SkillData>();
        int expired = 0;
        Skills.OnSkillAdded += added.Add;
        Skills.OnSkillConsumed += consumed.Add;
        Skills.OnSkillExpired += () => expired++;

        EngineLoop.RunFrame();
        Assert.Equal(3, added.Count);
        Assert.All(added, skill => Assert.Contains(skill, scene.database.skills));
        Press("e"); // progress 0.25
        Assert.Empty(consumed);

        RunTo(3.01f); // the fourth action beat: progress 1
        Press("e");
        Assert.Equal(new[] { added[0] }, consumed);
        Assert.Equal(4, added.Count);

        RunTo(10.9f);
        Assert.Equal(0, expired);
        RunTo(11.01f); // eight action beats later: progress 2
        Assert.Equal(1, expired);
        Assert.Equal(5, added.Count);
    }

    [Fact]
    public void DebuggerSetsGameSpeedAndRecordsInputAndPreparedMoves()
    {
        Freeze();
        SongAt(1010f);
        Press("space");
        Assert.Equal(ActionWindow.Perfect, Get<ActionWindow>(scene.debugger, "lastInputWindow"));
        Assert.Equal(10f, Get<float>(scene.debugger, "lastInputOffsetMs"), 0.01f);
        Vector3[] directions = { Vector3.forward, Vector3.back, Vector3.left, Vector3.right };
        Assert.Equal(directions[(int)scene.group.nextMove], Get<Vector3>(scene.debugger, "prepareDirection"));

        GameScene.Set(scene.debugger, "gameSpeed", 0.5f);
        EngineLoop.RunFrame();
        Assert.Equal(0.5f, Time.timeScale);
        float start = scene.audio.SongPosition;
        Frames(1f);
        Assert.Equal(0.5f, scene.audio.SongPosition - start, 0.05f);
    }

    [Fact]
    public void GameSettingsIsAPermanentSingletonThatSetsTheFrameRate()
    {
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Same(scene.settings, GameSettings.Instance);
        GameSettings copy = new GameObject("GameSettings").AddComponent<GameSettings>();
        Assert.True(copy == null);
        Assert.Same(scene.settings, GameSettings.Instance);
    }
}
