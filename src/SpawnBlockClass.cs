/*
 * A non-solid spawn-point block with a team tag. It counts the "Player"-tagged colliders inside
 * its trigger, and callers can hold a nested lock on it. Other blocks can only connect to it if
 * they are spawn points too. It has no mesh, material or lid.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Gameplay;

public class SpawnBlockClass : BaseBlockClass {
	[SerializeField]
	private int _lock;
	[SerializeField]
	private int _numberOfEntitiesInBlock;
	[SerializeField]
	private Team _teamTag = Team.NO_TEAM;


	/// <summary>
	/// The lock is a counter: two Lock calls need two UnLock calls before the block reads as
	/// unlocked. UnLock never takes it below zero.
	/// </summary>
	public bool IsLocked {get { return _lock > 0;} }
	
	public Team TeamTag {
		get { return _teamTag; }
	}

	public void Lock() {
		_lock ++;
	}

	public void UnLock() {
		_lock = Mathf.Max(_lock - 1, 0);
	}

	public override BlockType typeOfBlock {
		get {
			return BlockType.SPAWN_POINT;
		}
	}

	public override bool isEditable {
		get { return true; }
	}

    public override bool isSolid {
        get {
            return false;
        }
    }

	// TeamTag의 값을 설정해줌
	public void setTeamTag(Team team_) {
		_teamTag = team_;
	}

	// 스폰 블록끼리만 연결 가능한지 체크
    protected override bool canConnectTo(BaseBlockClass block_) {
		return base.canConnectTo(block_) && block_.typeOfBlock == BlockType.SPAWN_POINT;
    }

	public override void setMesh(BaseBlockClass[] neighbours_) {
    }

	/// <summary>
	/// Reads only the first argument. An unknown tag leaves the current team unchanged.
	/// </summary>
	public override void set(string[] args) {
		switch(args[0]) {
			case "RED_TEAM" : {
				_teamTag = Team.RED_TEAM;
				break;
			}
			case "BLUE_TEAM" : {
				_teamTag = Team.BLUE_TEAM;
				break;
			}
			case "NO_TEAM" : {
				_teamTag = Team.NO_TEAM;
				break;
			}
			default: {
				break;
			}
		}
	}

	public override void set(BaseBlockClass block_) {
		base.set(block_);
		var spawnBlock = block_ as SpawnBlockClass;
		if(spawnBlock == null) {
			return;
		}
		_teamTag = spawnBlock.TeamTag;
	}

	public override void setMaterial(Material mat_) {
    }

	public override void setLid(GameObject lidPrefab_) {
	}

	public override Material getMaterial() {
		return null;
	}

	protected override int preferredLayer {
		get {
			return LayerMask.NameToLayer("Spawn");
		}
	}

	public bool isOccupied() {
		return _numberOfEntitiesInBlock > 0;
	}

	/// <summary>
	/// Clears both the occupant count and every lock held.
	/// </summary>
	public void reset() {
		_numberOfEntitiesInBlock = 0;
		_lock = 0;
	}
	
	private void OnTriggerEnter(Collider other_) {
		if(other_.tag == "Player") {
			_numberOfEntitiesInBlock += 1;
		}
	}

	public override string ToString()
	{
		return base.ToString() + " " + _teamTag;
	}

	/// <summary>
	/// The count goes up on enter and down on exit. The upper check logs an error when the
	/// remaining count plus one is above GlobalVariables.maxPlayerCount.
	/// </summary>
	private void OnTriggerExit(Collider other_) {
		if(other_.tag == "Player") {
			_numberOfEntitiesInBlock -= 1;
			if(_numberOfEntitiesInBlock < 0) {
				Debug.LogError("a spawnblock did a serious misscalculation and counted to negative number of players in block (value: " + _numberOfEntitiesInBlock + ")");
			} else if(_numberOfEntitiesInBlock + 1 > GlobalVariables.instance.maxPlayerCount) {
				Debug.LogError("a spawnblock did a serious misscalculation and counted too many players (value: " + _numberOfEntitiesInBlock + ")");
			}
		}
	}
}
