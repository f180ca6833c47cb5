using System.Linq;
using FMODUnity;
using MyCollections;
using MyInput;
using Player;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class InputAndAudioTests
{
    // Controller index 1 is the keyboard (and pad 0); index 2 is pad 1 only.
    public InputAndAudioTests()
    {
        PlayerHost.Setup();
    }

    [Fact]
    public void ActionFiresFromItsPadButtonAndFromItsKey()
    {
        GamePad.SetConnected(1, true);
        GamePad.SetButton(1, "RightShoulder", true);
        EngineHost.TapKey(KeyCode.C);
        EngineHost.Step();
        Assert.True(InputClass.GetInputInstance(2).WasButtonPressed(MyInput.Action.SHOOT));
        Assert.True(InputClass.GetInputInstance(1).WasButtonPressed(MyInput.Action.SHOOT));
    }

    [Fact]
    public void PressLastsOneFrame()
    {
        InputClass input = InputClass.GetInputInstance(2);
        GamePad.SetConnected(1, true);
        EngineHost.Step();
        GamePad.SetButton(1, "RightShoulder", true);
        EngineHost.Step();
        Assert.True(input.WasButtonPressed(MyInput.Action.SHOOT));
        EngineHost.Step();
        Assert.False(input.WasButtonPressed(MyInput.Action.SHOOT));
        Assert.True(input.IsButtonDown(MyInput.Action.SHOOT));
    }

    [Fact]
    public void EnableInputOffSilencesIt()
    {
        InputClass input = InputClass.GetInputInstance(1);
        input.enableInput = false;
        EngineHost.SetKey(KeyCode.C, true);
        EngineHost.Step();
        Assert.False(input.WasButtonPressed(MyInput.Action.SHOOT));
        Assert.False(input.IsButtonDown(MyInput.Action.SHOOT));
    }

    [Fact]
    public void UnpluggingAPadRaisesOnControllerDisconnect()
    {
        InputClass input = InputClass.GetInputInstance(3);
        InputClass disconnected = null;
        input.OnControllerDisconnect.AddListener(x => disconnected = x);
        GamePad.SetConnected(2, true);
        EngineHost.Step();
        GamePad.SetConnected(2, false);
        EngineHost.Step();
        Assert.Same(input, disconnected);
    }

    [Fact]
    public void KeyedVibrationsSumAndStop()
    {
        InputClass input = InputClass.GetInputInstance(2);
        input.vibrateController(new FloatyPair(0.25f, 0.5f), "BallBlocked");
        input.vibrateController(new FloatyPair(0.25f, 0.125f), "ShotBlocked");
        EngineHost.Step();
        Assert.Equal(0.5f, GamePad.GetLeftVibration(1));
        Assert.Equal(0.625f, GamePad.GetRightVibration(1));
        input.stopVibration("BallBlocked");
        input.stopVibration("ShotBlocked");
        EngineHost.Step();
        Assert.Equal(0f, GamePad.GetLeftVibration(1));
    }

    [Fact]
    public void MusicIsKeptByPathAndStopped()
    {
        AudioManager.instance.stopAllSound();
        AudioManager.instance.playMusic("event:/Music/A");
        AudioManager.instance.playMusic("event:/Music/A");
        AudioManager.instance.playMusic("event:/Music/B");
        Assert.Single(RuntimeManager.Instances, x => x.path == "event:/Music/A" && x.isPlaying);
        AudioManager.instance.stopMusic("event:/Music/A", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Assert.Equal(new[] { "event:/Music/B" }, AudioManager.instance.playingMusic.ToArray());
        Assert.DoesNotContain(RuntimeManager.Instances, x => x.path == "event:/Music/A" && x.isPlaying);
    }

    [Fact]
    public void VolumesReachTheBuses()
    {
        AudioManager.instance.masterVolume = 0.5f;
        AudioManager.instance.soundVolume = 0.25f;
        AudioManager.instance.musicVolume = 0.75f;
        Assert.Equal(0.5f, RuntimeManager.GetBus("bus:/").volume);
        Assert.Equal(0.25f, RuntimeManager.GetBus("bus:/Sound").volume);
        Assert.Equal(0.75f, RuntimeManager.GetBus("bus:/Music").volume);
    }
}
