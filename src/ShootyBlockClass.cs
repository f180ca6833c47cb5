/*
 * A level block that turns to face one of four directions and fires a shot prefab along that
 * direction. It can fire every time its cooldown runs out, or only when a sphere cast finds
 * something on the target layers. Its settings come from another block (set(BaseBlockClass)) or
 * from text arguments (set(string[])), and ToString writes them back in the order that parser
 * reads them. Turning the block rotates the transform, picks a new shared mesh from its neighbours
 * and shows or hides the lid. The animator's speed is scaled to the cooldown through state
 * callbacks.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class ShootyBlockClass : BaseBlockClass {
    /// <summary>
    /// Shared by every instance and filled only on the first setMesh call, from Shooty_0 to
    /// Shooty_28 under meshPath.
    /// </summary>
    private static Mesh[] meshes;
    private static readonly string meshPath = "World/Blocks/Meshes/shootymeshes";
    private static void loadMeshes() {
        meshes = new Mesh[29];
        for(int i = 0; i < meshes.Length; i ++) {
            meshes[i] = Resources.Load<Mesh>(meshPath + "/Shooty_" + i);
        }
    }

	public enum ActivationType {
		Movement,
		Timed,
	}
	private enum ParseErrorType {
		DIRECTION_ERROR,
		RANGE_ERROR,
		COOLDOWN_ERROR,
		TRIGGERRANGE_ERROR,
		TRIGGER_TYPE_ERROR,
		SHOTFORCE_ERROR,
		SHOTENERGY_VALUE_ERROR,
		SUCCESSFULL
	}

	[SerializeField]
	private string _shotSoundEventPath;

	[SerializeField]
	private float _shootCooldown;      //time between sucessive shots.
	[SerializeField]
	private float _range;              //range of shot
	[SerializeField]
	private float _triggerRange;       //how far the laser detect targets
	[SerializeField]
	private ActivationType _triggerType; //whether it always shoot or use laser to detect targets
	[SerializeField]
	private float _shotSpeed;           //how fast the shot travel
	[SerializeField]
	private float _shotForce;          //force of knockback
	[SerializeField]
	private float _shotEnergyValue;    //number of energy points the shot restore.
	[SerializeField]
	private GameObject _shotPrefab;    //shot to generate. 
	[SerializeField]
	private Vector3 _targetDirection;     //target direction
	[SerializeField]
	private LayerMask targets;
	[SerializeField]
	private SkinnedMeshRenderer _mesh;

	[SerializeField]
	private float _lastShootTime;
	private Animator _ani;


	public Vector3 targetDirection { get { return _targetDirection; } }
	public float Range {
		get { return _range; }
		set { _range = value; }
	}

	public float Cooldown {
		get { return _shootCooldown; }
		set { _shootCooldown = value; }
	}

	public float TriggerRange {
		get { return _triggerRange; }
		set { _triggerRange = value; }
	}

	public ActivationType triggerType {
		get { return _triggerType; }
		set { _triggerType = value; }
	}

	public float ShotForce { 
		get { return _shotForce; } 
		set { _shotForce = value; }
	}

	public float EnergyValue {
		get { return _shotEnergyValue; }
	}

	public override BlockType typeOfBlock {
		get {
			return BlockType.SHOOTY_BLOCK;
		}
	}

	public override bool isEditable {
		get { return true; }
	}

    public override bool isSolid {
        get {
			return true;
        }
    }

	public override bool isStatic {
		get {
			return true;
		}
	}

	/// <summary>
	/// If the source is not a ShootyBlockClass, only the base copy happens. The direction goes
	/// through setTargetDirection, so the transform, mesh and lid are refreshed as well as the
	/// field.
	/// </summary>
	public override void set(BaseBlockClass block_) {
		base.set(block_);
		var shootyBlock = block_ as ShootyBlockClass;
		if(shootyBlock == null) {
			return;
		}
		setTargetDirection(shootyBlock.targetDirection);
		Range = shootyBlock.Range;
		Cooldown = shootyBlock.Cooldown;
		TriggerRange = shootyBlock.TriggerRange;
		triggerType = shootyBlock.triggerType;
		ShotForce = shootyBlock.ShotForce;
		_shotEnergyValue = shootyBlock.EnergyValue;
	}

	/// <summary>
	/// Needs at least seven arguments in this order: direction, range, cooldown, trigger range,
	/// trigger type, shot force, energy value. Every field is tried even after a failure, and valid
	/// fields stay applied when the exception is thrown. parseError keeps only the last failure;
	/// for example, a bad direction and a bad cooldown report COOLDOWN_ERROR. Setting the direction
	/// calls setMesh through setTargetDirection, so the block must already sit in a level.
	/// </summary>
	public override void set(string[] args) {
		base.set(args);
		var parseError = ParseErrorType.SUCCESSFULL;
		switch(args[0]) {
			case "UP" : {
				setTargetDirection(Vector3.up);
				break;
			}
			case "RIGHT" : {
				setTargetDirection(Vector3.right);
				break;
			}
			case "DOWN" : {
				setTargetDirection(Vector3.down);
				break;
			}
			case "LEFT" : {
				setTargetDirection(Vector3.left);
				break;
			}
			default : {
				parseError = ParseErrorType.DIRECTION_ERROR;
				break;
			}
		}
		float tempFloat;
		if(float.TryParse(args[1], out tempFloat)) {
			Range = tempFloat;
		} else {
			parseError = ParseErrorType.RANGE_ERROR;
		}
		if(float.TryParse(args[2], out tempFloat)) {
			Cooldown = tempFloat;
		} else {
			parseError = ParseErrorType.COOLDOWN_ERROR;
		}
		if(float.TryParse(args[3], out tempFloat)) {
			TriggerRange = tempFloat;
		} else {
			parseError = ParseErrorType.TRIGGERRANGE_ERROR;
		}
		switch(args[4]) {
			case "Movement": {
				triggerType = ActivationType.Movement;
				break;
			}
			case "Timed": {
				triggerType = ActivationType.Timed;
				break;
			}
			default: {
				parseError = ParseErrorType.TRIGGER_TYPE_ERROR;
				break;
			}
		}
		if(float.TryParse(args[5], out tempFloat)) {
			ShotForce = tempFloat;
		} else {
			parseError = ParseErrorType.SHOTFORCE_ERROR;
		}
		if(float.TryParse(args[6], out tempFloat)) {
			_shotEnergyValue = tempFloat;
		} else {
			parseError = ParseErrorType.SHOTENERGY_VALUE_ERROR;
		}
		// The message lists all the arguments, each followed by ", ".
		if(parseError != ParseErrorType.SUCCESSFULL) {
			var errorArgString = string.Empty;
			foreach(var arg in args) {
				errorArgString += (arg + ", ");
			}
			throw new ArgumentException("failed to parse shootyblock (" + parseError + "). faulty arg is: " + errorArgString); 
		}
	}

	// 이웃 블록과 방향에 따라 메시를 결정해서 할당하는 메소드
	public override void setMesh(BaseBlockClass[] neighbours_) {
		// Neighbours come in the order up, right, down, left. Each flag is true when that side has
		// no connecting neighbour.
		bool up_c = neighbours_[0] == null;
		bool right_c = neighbours_[1] == null;
		bool down_c = neighbours_[2] == null;
		bool left_c = neighbours_[3] == null;

		bool up_t = _targetDirection == Vector3.up;
		bool right_t = _targetDirection == Vector3.right;
		bool down_t = _targetDirection == Vector3.down;
		bool left_t = _targetDirection == Vector3.left;

		if(meshes == null) {
			loadMeshes();
		}

		// The index is picked from the 16 neighbour patterns and the 4 directions, and any
		// unlisted pair falls back to 0. For example, a block whose only neighbour is on its left
		// and that faces up gets mesh 18. A direction outside the four axes also leaves 0.
		int index = 0;

		if(up_c) {
			if(right_c) {
				if(down_c) {
					if(left_c) {
						if(up_t) index = 0;
						else if(right_t) index = 0;
						else if(down_t) index = 0;
						else if(left_t) index = 0;
					} else {
						if(up_t) index = 18;
						else if(right_t) index = 14;
						else if(down_t) index = 20;
						else if(left_t) index = 0;
					}
				} else {
					if(left_c) {
						if(up_t) index = 15;
						else if(right_t) index = 21;
						else if(down_t) index = 0;
						else if(left_t) index = 23;
					} else {
						if(up_t) index = 3;
						else if(right_t) index = 4;
						else if(down_t) index = 0;
						else if(left_t) index = 0;
					}
				}
			} else {
				if(down_c) {
					if(left_c) {
						if(up_t) index = 17;
						else if(right_t) index = 0;
						else if(down_t) index = 19;
						else if(left_t) index = 13;
					} else {
						if(up_t) index = 27;
						else if(right_t) index = 0;
						else if(down_t) index = 28;
						else if(left_t) index = 0;
					}
				} else {
					if(left_c) {
						if(up_t) index = 1;
						else if(right_t) index = 0;
						else if(down_t) index = 0;
						else if(left_t) index = 12;
					} else {
						if(up_t) index = 2;
						else if(right_t) index = 0;
						else if(down_t) index = 0;
						else if(left_t) index = 0;
					}
				}
			}
		} else {
			if(right_c) {
				if(down_c) {
					if(left_c) {
						if(up_t) index = 0;
						else if(right_t) index = 22;
						else if(down_t) index = 16;
						else if(left_t) index = 24;
					} else {
						if(up_t) index = 0;
						else if(right_t) index = 6;
						else if(down_t) index = 7;
						else if(left_t) index = 0;
					}
				} else {
					if(left_c) {
						if(up_t) index = 0;
						else if(right_t) index = 26;
						else if(down_t) index = 0;
						else if(left_t) index = 25;
					} else {
						if(up_t) index = 0;
						else if(right_t) index = 5;
						else if(down_t) index = 0;
						else if(left_t) index = 0;
					}
				}
			} else {
				if(down_c) {
					if(left_c) {
						if(up_t) index = 0;
						else if(right_t) index = 0;
						else if(down_t) index = 9;
						else if(left_t) index = 10;
					} else {
						if(up_t) index = 0;
						else if(right_t) index = 0;
						else if(down_t) index = 8;
						else if(left_t) index = 0;
					}
				} else {
					if(left_c) {
						if(up_t) index = 0;
						else if(right_t) index = 0;
						else if(down_t) index = 0;
						else if(left_t) index = 11;
					} else {
						if(up_t) index = 0;
						else if(right_t) index = 0;
						else if(down_t) index = 0;
						else if(left_t) index = 0;
					}
				}
			}
		}

		_mesh.sharedMesh = meshes[index];

		try {
			// The failing LidControl is printed before the exception is passed on to the caller.
			LidControl.setLid(this, neighbours_);
		} catch (Exception ex) { 
			MonoBehaviour.print("lidcontrol: " + LidControl);
			throw ex;
		}
	}

	// 머티리얼을 설정하는 메소드
	public override void setMaterial(Material mat_) {
		// Puts the same material in every slot, keeping the renderer's slot count.
		Material[] mats_ = new Material[_mesh.sharedMaterials.Length];
		for(int i = 0; i < mats_.Length; i ++) {
			mats_[i] = mat_;
		}
		_mesh.sharedMaterials = mats_;
	}

	public override Material getMaterial() {
		return null;
	}

	// 뚜껑을 고르는 메소드: 위를 향하고 있으면 뚜껑이 생기지 않는다.
	public override void setLid(GameObject lidPrefab_) {
		// A block facing up gets no lid. Otherwise the lid's rotation is reset so that it does not
		// follow the block's turned transform.
		if(targetDirection != Vector3.up) {
			// 그 외, 뚜껑을 덮고 본인에 대한 것 초기화
			base.setLid(lidPrefab_);
			LidControl.transform.rotation = Quaternion.identity;
		} else {
			MonoBehaviour.print("setlid (shootyblockclass)");
		}
	}

	protected override void OnStart() {
		base.OnStart();
		// Resetting to 0 lets the first shot happen once Time.time reaches the cooldown.
		_lastShootTime = 0;
		_ani = GetComponentInChildren<Animator>();
		if(_ani != null) {
			var dispatcher = _ani.GetBehaviour<MechanimMessageDispatcher>();
			if(dispatcher != null) {
				dispatcher.OnStateEnterCallBack.AddListener(OnAnimatorResetEnter);
				dispatcher.OnStateExitCallBack.AddListener(OnAnimatorResetExit);
			}
		}
	}

	/// <summary>
	/// Any state that the dispatcher reports plays at 1/Cooldown. For example, a cooldown of 2
	/// gives speed 0.5, so a one-second clip stretches over the two-second cooldown.
	/// </summary>
	private void OnAnimatorResetEnter(Animator ani_, AnimatorStateInfo info_, int layerIndex_) {
		ani_.speed = 1/Cooldown;
	}

	private void OnAnimatorResetExit(Animator ani_, AnimatorStateInfo info_, int layerIndex_) {
		ani_.speed = 1;
	}

	/// <summary>
	/// Clockwise goes up, right, down, left and back to up; anticlockwise goes the other way. A
	/// direction that is not one of the four axes is left unchanged.
	/// </summary>
	public void rotate(bool clockWise_) {
		if(this.targetDirection == Vector3.up) {
			setTargetDirection((clockWise_? Vector3.right: Vector3.left));
		} else if(this.targetDirection == Vector3.right) {
			setTargetDirection((clockWise_? Vector3.down: Vector3.up));
		} else if(this.targetDirection == Vector3.down) {
			setTargetDirection((clockWise_? Vector3.left: Vector3.right));
		} else if(this.targetDirection == Vector3.left) {
			setTargetDirection((clockWise_? Vector3.up: Vector3.down));
		}
	}

	// 어느 방향으로 갈지 정하는 메소드
	public void setTargetDirection(Vector3 direction_) {
		_targetDirection = direction_;
		// The transform's up axis is turned a quarter-turn clockwise from the target, so a block
		// aiming up has its up axis pointing right.
		if(direction_ == Vector3.up) {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.right);
		} else if(direction_ == Vector3.right) {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.down);
		} else if(direction_ == Vector3.down) {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.left);
		} else if(direction_ == Vector3.left) {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		}
		// Only neighbours that can connect to this block count toward the mesh choice, so the mesh
		// has to be picked again after every turn.
		setMesh(parent.parentLevel.blockNeighbours(indexInLevel, x => BaseBlockClass.canConnect(this, x)));
		LidControl.transform.rotation = Quaternion.identity;
		bool lidShouldBeActive = targetDirection != Vector3.up;
		LidControl.gameObject.SetActive(lidShouldBeActive);
	}


	private void Update() {
		checkShouldShoot();
	}
	
	// 어디로 발사해야 할 지 체크해서 쏘는 메소드
	private void checkShouldShoot() {
		// Runs every frame once the cooldown has passed. _lastShootTime changes only when a shot
		// is actually spawned, so a Movement block with no target checks again on every frame
		// until something enters its path.
		if(_lastShootTime + _shootCooldown <= Time.time) {
			switch(triggerType) {
				case ActivationType.Movement: {
					if(doLaserCheck()) {
						Shoot();
					}
					break;
				}
				case ActivationType.Timed: {
					Shoot();
					break;
				}
				default: {
					break;
				}
			}
		}
	}

	// SphereCast를 통해 대상이 있는지 확인하는 메소드
	private bool doLaserCheck() {
		var shouldShoot = false;

		var start = transform.position;
		// The cast sphere is half a block wide in radius, so it sweeps a path one block wide up to
		// _triggerRange. Trigger colliders are ignored and only the targets layers count.
		var radius = GlobalVariables.instance.blockSize.x * 0.5f;
		var direction = targetDirection;
		RaycastHit hit;
		if(Physics.SphereCast(start, radius, direction, out hit, _triggerRange, targets, QueryTriggerInteraction.Ignore)) {
			Debug.DrawLine(start, hit.point, Color.red, 1f);
			shouldShoot = true;
		} else {
			Debug.DrawLine(start, start + direction*_triggerRange, Color.red, 1f);
		}
		return shouldShoot;
	}

	// 투사체를 발사하는 메소드
	private void Shoot() {
		if(_shotPrefab != null) {
			// The projectile faces targetDirection. Its airburst component is given this block,
			// the range and the shot speed.
			var go = Instantiate(_shotPrefab, transform.position, Quaternion.LookRotation(targetDirection, Vector3.right));
			var airburst = go.getOrAddComponent<EnvironmentAirburstClass>();
			airburst.set(this, Range, _shotSpeed);
			if(_ani != null) {
				_ani.SetTrigger("TriggerShoot");
			}
			AudioManager.instance.playSound(_shotSoundEventPath);
			_lastShootTime = Time.time;
		}
	}

    public override string ToString()
    {
		var result = base.ToString() + " ";
		if(this.targetDirection == Vector3.up) {
			result += "UP";
		} else if(this.targetDirection == Vector3.right) {
			result += "RIGHT";
		} else if(this.targetDirection == Vector3.down) {
			result += "DOWN";
		} else if(this.targetDirection == Vector3.left) {
			result += "LEFT";
		}
		// The fields follow the same order that set(string[]) reads, and triggerType prints as
		// "Movement" or "Timed", which that parser accepts.
		result += " " + this.Range + " " + this.Cooldown + " " + this.TriggerRange + " " + this.triggerType + " " + this.ShotForce + " " + this._shotEnergyValue;
		return result;
    }
}
