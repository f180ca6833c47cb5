/*
 * Checks that controller vibrations requested under different keys add up on each motor and are
 * released by key, and that music is kept by event path. Each test calls PlayerHost.Setup before
 * it starts.
 */
using System.Linq;
using FMODUnity;
using MyCollections;
using MyInput;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The input and audio rules that no job's test reaches: keyed vibrations, music kept by path.
/// </summary>
public class InputAndAudioTests
{
    public InputAndAudioTests()
    {
        PlayerHost.Setup();
    }

    [Fact]
    public void KeyedVibrationsSumAndStop()
    {
        InputClass input = InputClass.GetInputInstance(2);
        input.vibrateController(new FloatyPair(0.25f, 0.5f), "BallBlocked");
        input.vibrateController(new FloatyPair(0.25f, 0.125f), "ShotBlocked");
        EngineHost.Step();
        FloatyPair motors = Fields.Get<FloatyPair>(input, "_motors");
        // Each motor is the sum over the keys: 0.25 + 0.25 = 0.5 on the first motor and 0.5 +
        // 0.125 = 0.625 on the second.
        Assert.Equal((0.5f, 0.625f), (motors.first, motors.second));
        input.stopVibration("BallBlocked");
        input.stopVibration("ShotBlocked");
        EngineHost.Step();
        Assert.Equal(0f, Fields.Get<FloatyPair>(input, "_motors").first);
    }

    [Fact]
    public void MusicIsKeptByPathAndStopped()
    {
        // Stopping all sound first means any music left from earlier cannot affect the instance
        // counts below.
        AudioManager.instance.stopAllSound();
        AudioManager.instance.playMusic("event:/Music/A");
        // Playing the same path a second time must still leave only one playing instance of it.
        AudioManager.instance.playMusic("event:/Music/A");
        AudioManager.instance.playMusic("event:/Music/B");
        Assert.Single(RuntimeManager.Instances, x => x.path == "event:/Music/A" && x.isPlaying);
        AudioManager.instance.stopMusic("event:/Music/A", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Assert.Equal(new[] { "event:/Music/B" }, AudioManager.instance.playingMusic.ToArray());
        Assert.DoesNotContain(RuntimeManager.Instances, x => x.path == "event:/Music/A" && x.isPlaying);
    }
}
