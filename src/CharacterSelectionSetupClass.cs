/*
 * Runs the join screen of the setup flow, where controllers claim character slots. On start it
 * puts controllers 1 to the max player count into an unclaimed list. Each update, an A press from
 * one of them claims the first free slot, but only while the selected level has more spawns than
 * joined players. A joined player who presses cancel while neither testing nor ready frees the
 * slot, and that controller waits in a reuse list until the next update. The slot scene is built
 * from a prefab on awake, themed from the selected level on entry, and destroyed on clean-up.
 */
using Gameplay;
using static Gameplay.GameData;
using MyInput;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gameplay.Gamemodes;

public class CharacterSelectionSetupClass : BaseSetupMenuClass
{

    [SerializeField]
    Material _notEnoughSpawnMat;
    [SerializeField]
    Material _pressToJoinMat;
    [SerializeField]
    Vector3 _cameraOffset;
    [SerializeField]
    GameObject _characterSelectPrefab;
    GameObject _characterSelectObject;
    private CharacterSelectSlotClass [] slots;
    private int iterationCounter = 0;

    /// <summary>
    /// Read from the global settings on every access, so it follows any change to the max player
    /// count.
    /// </summary>
    int maxPCount { get { return GlobalVariables.instance.maxPlayerCount; } }

    /// <summary>
    /// Returns one entry per player position, with null where no slot is claimed. Entries can be
    /// null, so PlayerData is a reference type, and writing controllerIndex also updates the slot's
    /// own data object.
    /// </summary>
    public PlayerData[] getCharacterData()
    {
        PlayerData[] result = new PlayerData[origin.players.Length];
        for (int i = 0; i < result.Length; i++)
        {
            if (origin.players[i] != null)
            {
                result[i] = origin.players[i].data;
                result[i].controllerIndex = origin.players[i].inputInstance.controllerIndex;
                continue;
            }
            result[i] = null;
        }
        return result;
    }
    public int playerCount { get { return origin.players.Where(x => x != null).Count(); } }
    protected override void OnEnterMenu(BaseSetupMenuClass previousMenu_)
    {
        ThemeData theme = origin.getSelectedLevel().EnvironmentData;
        // Shown before its blocks are looked up: the lookup finds nothing on an inactive object.
        setEnabled(true);

        var blocks = _characterSelectObject.GetComponentsInChildren<BaseBlockClass>();

        foreach (var b in blocks)
        {
            b.setMaterial(theme.getRandomBlockMaterial());
            b.setLid(theme.BlockLidPrefab);
            b.setMesh(getNeighbours(b, blocks));
        }

        for (int i = 0; i < slots.Length; i++)
        {
            // An occupied slot shows its player's team. An empty slot shows NO_TEAM, except in a
            // team game, where (i + 1) / 3 is used: i = 0 and 1 give 0, i = 2 to 4 give 1, and i =
            // 5 gives 2.
            slots[i].updateBackgroundMaterial((Team)(slots[i].occupied ? (int)slots[i].data.team : ((origin.getIsTeamGame() ? (i + 1) / 3 : (int)Team.NO_TEAM)) ));
        }

        base.OnEnterMenu(previousMenu_);
    }

    /// <summary>
    /// Returns four entries ordered up, right, down, left, each holding the solid block one index
    /// step away in that direction, or null if there is none. Non-solid blocks never count. Vector3
    /// == in Unity compares approximately, so small float drift in indexInLevel still matches.
    /// </summary>
    BaseBlockClass[] getNeighbours(BaseBlockClass block_, BaseBlockClass[] allBlocks_)
    {
        BaseBlockClass [] neighbours = new BaseBlockClass[4];
        foreach (var b in allBlocks_)
        {
            if(!b.isSolid)
                continue;
            if (b.indexInLevel == block_.indexInLevel + Vector3.up)
            {
                neighbours[0] = b;
            }
            else if (b.indexInLevel == block_.indexInLevel + Vector3.right)
            {
                neighbours[1] = b;
            }
            else if (b.indexInLevel == block_.indexInLevel + Vector3.down)
            {
                neighbours[2] = b;
            }
            else if (b.indexInLevel == block_.indexInLevel + Vector3.left)
            {
                neighbours[3] = b;
            }
        }
        return neighbours.ToArray();
    }

    protected override void OnExitMenu(BaseSetupMenuClass nextMenu_)
    {
        // Slots and the scene are hidden before the base class finishes the exit.
        setEnabled(false);
        base.OnExitMenu(nextMenu_);
    }

    /// <summary>
    /// Toggles each claimed slot and the whole selection scene. Unclaimed slots follow only through
    /// the scene object.
    /// </summary>
    void setEnabled(bool value_)
    {
        foreach (var s in origin.players)
        {
            if(s != null)
                s.setEnabled(value_);
        }
        if (_characterSelectObject != null)
        {
            _characterSelectObject.gameObject.SetActive(value_);
        }
    }
    /// <summary>
    /// Controllers not bound to any slot; only these are scanned for join and back presses.
    /// </summary>
    List<MyInput.InputClass> unClaimedControllers = new List<MyInput.InputClass>();
    /// <summary>
    /// Controllers released this update. They rejoin the unclaimed list at the start of the next
    /// update, so the cancel press that freed a slot cannot be read again by the join scan.
    /// </summary>
    List<MyInput.InputClass> reusableControllers = new List<MyInput.InputClass>();

    protected override void OnAwake()
    {
        base.OnAwake();
        // The scene is placed at the world origin; OnStart places the camera relative to it at
        // _cameraOffset.
        _characterSelectObject = Instantiate(_characterSelectPrefab, Vector3.zero, Quaternion.identity);
        // Hidden after the slots and spawns are looked up: the lookup finds nothing on an inactive object.
        addPlayerPreviews();
        _characterSelectObject.gameObject.SetActive(false);
    }

    protected override void OnStart()
    {
        base.OnStart();
        // disable camera controller
        Camera.main.GetComponent<CameraController>().enabled = false;
        Camera.main.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Camera.main.transform.position = _cameraOffset;
        Camera.main.transform.rotation = Quaternion.identity;

        for (int i = 0; i < GlobalVariables.instance.maxPlayerCount; i++)
        {
            // Input instances are numbered from 1, so controller i + 1 fills list position i.
            unClaimedControllers.Add(MyInput.InputClass.GetInputInstance(i + 1));
        }

        setJoinPrompt();

        var players = origin.players.Select(x => x == null ? null : x.data).ToArray();
    }

    protected override void OnUpdate()
    {
        iterationCounter++;
        // Controllers released in the previous update become joinable again here, before the join
        // scan.
        foreach (var controller in reusableControllers)
        {
            unClaimedControllers.Add(controller);
        }
        reusableControllers.Clear();
        base.OnUpdate();
        for (int i = 0; i < origin.players.Length; i++)
        {
            if (origin.players[i] != null)
            {
                if (origin.players[i].inputInstance.WasButtonPressed(MyInput.Action.CANCEL) && !origin.players[i].testing && !origin.players[i].ready)
                {
                    // unRegisterPlayer nulls the entry without shrinking the array, so stepping
                    // back only revisits an index that is now null.
                    unRegisterPlayer(i);
                    i--;
                    continue;
                }
            }
        }

        for (int i = 0; i < unClaimedControllers.Count; i++)
        {
            if (unClaimedControllers == null || unClaimedControllers[i] == null)
            {
                print("a controller in unclaimed controllers was null");
            }
            if (unClaimedControllers[i].WasButtonPressed(Button.A))
            {
                // Joining is limited by the spawns in the selected level. With 3 spawns and 3
                // joined players, a fourth A press plays the denied sound instead.
                if (origin.joinedPlayerCount < origin.getSelectedLevel().getAllSpawns().Count())
                {
                    AudioManager.instance.playSound(UISoundPlayer.submitSound, Vector3.zero);
                    registerPlayer(unClaimedControllers[i]);
                    // registerPlayer removes this controller from the list and shifts later
                    // entries down one place; stepping back keeps the next controller from being
                    // skipped.
                    i--;
                }
                else 
                {
                    AudioManager.instance.playSound(UISoundPlayer.deniedSound, Vector3.zero);
                }
            }
            else if (unClaimedControllers[i].WasButtonPressed(MyInput.Action.CANCEL) && origin.joinedPlayerCount < 1)
            {
                AudioManager.instance.playSound(UISoundPlayer.backSound);
                origin.goToPreviousMenu();
            }

        }

        bool allready = origin.allReady();

        foreach (var c in origin.joinedPlayers)
        {
            // Both the current all-ready check and origin.wasAllReady must hold. The break makes
            // sure only one press advances the menu.
            if (c.inputInstance.WasButtonPressed(Button.A) && allready && origin.wasAllReady)
            {
                AudioManager.instance.playSound(UISoundPlayer.submitSound);
                origin.goToNextMenu();
                break;
            }
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        // Destroyed at once rather than at the end of the frame, so the scene is gone before any
        // following code runs.
        DestroyImmediate(_characterSelectObject);
    }

    private CharacterSelectSlotClass [] getCharacterSelectSlots()
    {
        return _characterSelectObject.GetComponentsInChildren<CharacterSelectSlotClass>();
    }

    void addPlayerPreviews()
    {
        // Slot i is paired with spawn block i by child order and given index i + 1, which needs at
        // least maxPCount slots and spawn blocks under the prefab.
        slots = getCharacterSelectSlots();

        var gos = _characterSelectObject.GetComponentsInChildren<SpawnBlockClass>().Select(x=> x.gameObject).ToArray();

        for (int i = 0; i < maxPCount; i++)
        {
            slots[i].set(i + 1, gos[i]);
        }

        setJoinPrompt();
    }

    void OnDestroy()
    {
    }

    public void registerPlayer(MyInput.InputClass inputInstance_)
    {
        // Takes the first free slot. slot.index - 1 is its position in origin.players, because
        // addPlayerPreviews numbers slots from 1.
        CharacterSelectSlotClass slot = slots.FirstOrDefault(x => !x.occupied);
        origin.players[slot.index - 1] = slot;
        origin.players[slot.index - 1].claim(inputInstance_,origin.getIsTeamGame());
        unClaimedControllers.Remove(inputInstance_);
        setJoinPrompt();

        // Once the joined count equals the level's spawn count but is still below the max, the
        // prompt just set on the first empty slot is replaced with the not-enough-spawns material.
        if (origin.getSelectedLevel().getAllSpawns().Count() == origin.joinedPlayerCount && origin.joinedPlayerCount < GlobalVariables.instance.maxPlayerCount)
        {
            int i = getFirstEmptyslotIndex();
            slots[i].setJoinPrompt(_notEnoughSpawnMat);
        }
    }

    public void unRegisterPlayer(int index_)
    {
        CharacterSelectSlotClass slot = origin.players[index_];

        // The controller goes to the reuse list rather than straight back to the unclaimed list,
        // so it can only rejoin from the next update.
        reusableControllers.Add(origin.players[index_].inputInstance);

        slot.vacate();
        origin.players[index_] = null;

        setJoinPrompt();        
    }

    /// <summary>
    /// Only the first empty slot shows the press-to-join prompt. Other empty slots get null, and
    /// occupied slots are left alone.
    /// </summary>
    void setJoinPrompt()
    {
        int emptyslotIndex = getFirstEmptyslotIndex();

        for (int i = 0; i < slots.Length; i++)
        {
            if (!slots[i].occupied)
            {
                slots[i].setJoinPrompt(i == emptyslotIndex ? _pressToJoinMat : null);
            }
        }
    }

    int getFirstEmptyslotIndex()
    {
        // Stays -1 when every slot is occupied; in that case setJoinPrompt prompts no slot.
        int result = -1;
        for (int i = 0; i < slots.Length; i++)
        {
            if(!slots[i].occupied)
            {
                result = i;
                break;
            }
        }

        return result;
    }

}
