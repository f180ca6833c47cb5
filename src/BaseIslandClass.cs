/*
 * Keeps a connected group of level blocks together as the children of one GameObject, and splits
 * or merges that group as blocks change. The owning LevelClass calls set first, which gathers
 * child blocks, snaps each to a grid index and gives its collider a shared physic material.
 * Several later methods work through parentLevel, so they need set to have run. Removing a block
 * destroys it, finds blocks no longer reachable from the first remaining block, and hands each
 * unreachable group to a new island built by flood fill. When both the list and the child
 * hierarchy are empty, the island leaves its level and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System;
using System.Linq;

public class BaseIslandClass : MonoBehaviour {
	//parents of all child blocks are this

	[SerializeField]
	private List<BaseBlockClass> _blocks;
	public List<BaseBlockClass> blocks {
		get {
			return this._blocks;
		}
		set {
			this._blocks = value;
		}
	}

	/// <summary>
	/// Starts with an empty list, which Unity deserialization can then replace with the stored
	/// list.
	/// </summary>
	protected BaseIslandClass() {
		this.blocks = new List<BaseBlockClass>();
	}

	/// <summary>
	/// Subclasses override this to report their kind; parseIsland and refreshBlocks read it.
	/// </summary>
	public virtual IslandType type {
		get {
			return IslandType.BASE_ISLAND;
		}
	}


	public LevelClass parentLevel { get; private set; }

	/// <summary>
	/// Running totals of time spent in checkIslandEmpty and getDisconnectedBlocks, cleared at the
	/// end of removeBlock.
	/// </summary>
	private float _timeSpentCheckingIslandEmpty = 0.0f;
	private float _timeSpentGettingDisconnectedBlocks = 0.0f;



	/// <summary>
	/// Unity callbacks stay private and forward to protected virtual hooks, so subclasses extend
	/// them by overriding the hooks.
	/// </summary>
	private void Awake() {	
		this.OnAwake();
	}

	protected virtual void OnAwake() {}		

	private void Start() {
		this.OnStart();
	}

	protected virtual void OnStart() {}


	private void OnEnable() {
		this.OnOnEnable();
	}
	protected virtual void OnOnEnable() {}



	/// <summary>
	/// Must run before the methods that go through parentLevel.
	/// </summary>
	public void set(LevelClass parent_) {
		this.parentLevel = parent_;


		// Removing an entry shifts later entries down one place, so i is stepped back to test the
		// same slot again; Unity's overloaded == also counts destroyed blocks as null here.
		for (int i = 0; i < this.blocks.Count; i++) {
			if (this.blocks[i] == null) {
				this.blocks.Remove(this.blocks[i]);
				i--;
			}
		}



		// Picks up child blocks the serialized list did not hold, skipping ones already present so
		// that no block is listed twice.
		BaseBlockClass[] blocks = this.GetComponentsInChildren<BaseBlockClass>();

		for (int i = 0; i < blocks.Length; i++) {
			if (!this.blocks.Contains(blocks[i]) && blocks[i] != null) {
				this.blocks.Add(blocks[i]);
			}
		}


		PhysicMaterial materialAttachement = Resources.Load<PhysicMaterial>("World/Blocks/BlockPhysicMaterial");

		foreach (BaseBlockClass block in this.blocks) {
			if (block != null) {
				// The grid index comes from the block's current world position, so blocks must
				// already be placed before set is called.
				block.indexInLevel = this.assumeBlockIndex(block);

				block.GetComponent<Collider>().sharedMaterial = materialAttachement;
			} else {
				Debug.LogError("null block in blocks");
			}
		}



		this.OnSet();
	}

	protected virtual void OnSet() {}

	public void reset() {
		this.transform.position = Vector3.zero;

		this.OnReset();
	}

	protected virtual void OnReset() {}

	public virtual string parseIsland() {
		return string.Empty + this.type;
	}


	/// <summary>
	/// True when some solid block has free cells one and two above it; non-solid blocks and shooty
	/// blocks aimed straight up don't count. A solid block at (2,0,0) qualifies unless the level
	/// has a solid block at (2,1,0) or at (2,2,0).
	/// </summary>
	public bool hasStandableSurface() {
		IEnumerable<BaseBlockClass> solidBlocks = this.blocks.Where(x => x.isSolid && !(x is ShootyBlockClass && (x as ShootyBlockClass).targetDirection == Vector3.up));

		if (solidBlocks.Count() == 0) {
			return false;
		}


		float leftSide   = solidBlocks.Min(x => x.indexInLevel.x);
		float rightSide  = solidBlocks.Max(x => x.indexInLevel.x);
		float lowestLevel = solidBlocks.Min(x => x.indexInLevel.y);


		// Only level blocks inside the island's x span and at or above its lowest row can cover
		// it, so the search is narrowed to those; being a lazy query, it is re-run by every Any
		// call below.
		IEnumerable<BaseBlockClass> blocksAboveSurface = this.parentLevel.getLevelBlocks().Where(x => x.indexInLevel.x >= leftSide && x.indexInLevel.x <= rightSide && x.indexInLevel.y >= lowestLevel).Where(x => x.isSolid);


		foreach (BaseBlockClass block in solidBlocks) {
			if (!blocksAboveSurface.Any(x => x.indexInLevel == block.indexInLevel + Vector3.up) &&
			    !blocksAboveSurface.Any(x => x.indexInLevel == block.indexInLevel + Vector3.up * 2.0f)) {
				return true;
			}
		}



		return false;
	}

	public virtual void setData(string str_) {
	}




	/// <summary>
	/// Shared across all islands, counting every addToIsland call.
	/// </summary>
	public static int addToIslandCalls = 0;


	/// <summary>
	/// Rebuilds the island around its first listed block, which is read before any check, so the
	/// list must hold at least one entry.
	/// </summary>
	public void formIsland() {
		float start = Time.realtimeSinceStartup;

		//+++++++++++++++++++++++++++++++++++++++++++++++++++++++

		BaseBlockClass firstblock = this.blocks[0];

		if (firstblock == null) {
			return;
		}

		this.formIsland(firstblock);
	}

	public void formIsland(BaseBlockClass block_) {
		// The list is cleared and child blocks from index 1 onward are handed back to the level,
		// so the first child found stays under this transform; addToIsland then gathers everything
		// connected to block_.
		this.blocks.Clear();


		BaseBlockClass[] children = this.GetComponentsInChildren<BaseBlockClass>();

		for (int i = 1; i < children.Length; i++) {
			this.parentLevel.detachBlockFromParentIsland(children[i]);
		}


		this.addToIsland(block_);
	}

	/// <summary>
	/// Depth-first flood fill: attaches block_, then recurses into each level neighbour that is not
	/// yet listed and that canConnect allows. Attaching before the Contains check stops a block
	/// being visited twice, so the recursion ends; its depth grows with the island's size.
	/// </summary>
	private void addToIsland(BaseBlockClass block_) {
		addToIslandCalls++;

		this.attachBlock(block_);

		BaseBlockClass[] neighbours = this.parentLevel.blockNeighbours(block_.indexInLevel);

		for (int i = 0; i < neighbours.Length; i++) {
			if (neighbours[i] != null && !this.blocks.Contains(neighbours[i]) && BaseBlockClass.canConnect(block_, neighbours[i])) {
				this.addToIsland(neighbours[i]);
			}
		}
	}

	/// <summary>
	/// checkIslandEmpty may destroy this island, so callers should not use it after this returns.
	/// </summary>
	public void detachBlock(BaseBlockClass block_) {
		this.blocks.Remove(block_);
		block_.transform.SetParent(null);


		this.checkIslandEmpty();
	}

	/// <summary>
	/// Both tests must agree: a block still parented here but missing from the list keeps the
	/// island alive. informParent removes it from the level's list before DestroyImmediate removes
	/// the GameObject.
	/// </summary>
	public void checkIslandEmpty() {
		float start = Time.realtimeSinceStartup;


		bool collectionEmpty  = this.blocks.Count == 0;
		bool childrenEmpty    = this.GetComponentsInChildren<BaseBlockClass>().Length == 0;

		if (collectionEmpty && childrenEmpty) {
			this.informParent();
			DestroyImmediate(this.gameObject);
		}

		this._timeSpentCheckingIslandEmpty += Time.realtimeSinceStartup - start;
	}

	/// <summary>
	/// Breadth-first search from the first listed block over getNeighbours, following only links
	/// canConnect allows and only blocks whose parent is this island; listed blocks not reached are
	/// returned. With A listed first in a row A-B-C and B gone, only A is reached, so C is
	/// returned.
	/// </summary>
	public BaseBlockClass[] getDisconnectedBlocks() {
		float start = Time.realtimeSinceStartup;



		if (this.blocks.Count == 0) {
			return new BaseBlockClass[0];
		}

		BaseBlockClass firstblock = this.blocks[0];

		List<BaseBlockClass> connectedBlocks  = new List<BaseBlockClass>();
		Queue<BaseBlockClass> blocksToAdd     = new Queue<BaseBlockClass>();

		blocksToAdd.Enqueue(firstblock);

		do {
			BaseBlockClass currentblock = blocksToAdd.Dequeue();
			connectedBlocks.Add(currentblock);

			BaseBlockClass[] neighbours = currentblock.getNeighbours();

			for (int i = 0; i < neighbours.Length; i++) {
				// Testing both the queue and the visited list keeps any block from being queued
				// twice.
				if (neighbours[i] != null && !blocksToAdd.Contains(neighbours[i]) && !connectedBlocks.Contains(neighbours[i]) && BaseBlockClass.canConnect(currentblock, neighbours[i]) && neighbours[i].parent == this) {
					blocksToAdd.Enqueue(neighbours[i]);
				}
			}

		} while (blocksToAdd.Count > 0);


		BaseBlockClass[] result = this.blocks.Except(connectedBlocks).ToArray();


		this._timeSpentGettingDisconnectedBlocks += Time.realtimeSinceStartup - start;

		return result;
	}

	public void attachBlock(BaseBlockClass block_) {
		this.blocks.Add(block_);
		block_.transform.SetParent(this.transform);

		this.OnBlocksUpdated();
	}
	protected virtual void OnBlocksUpdated() {}

	public virtual void removeBlock(BaseBlockClass block_) {
		float start = Time.realtimeSinceStartup;


		if (this.blocks.Contains(block_)) {
			Vector3 blockindex = block_.indexInLevel;

			// After DestroyImmediate any reference to the removed block compares equal to null, so
			// the null test in getDisconnectedBlocks skips it.
			this.blocks.Remove(block_); DestroyImmediate(block_.gameObject);


			BaseBlockClass[] disconnectedBlocks = this.getDisconnectedBlocks();

			// All disconnected blocks are detached first; each one still without a parent then
			// starts a new island whose flood fill takes in its whole connected group, so later
			// blocks of that group are skipped and each group gets one island.
			foreach (BaseBlockClass block in disconnectedBlocks) {
				this.parentLevel.detachBlockFromParentIsland(block);
			}

			foreach (BaseBlockClass block in disconnectedBlocks) {
				if (block.parent == null) {
					BaseIslandClass island_block = this.parentLevel.createNewIsland(block);
					island_block.formIsland();
				}
			}


			this.OnBlocksUpdated();
			this.checkIslandEmpty();



			float t1 = (Time.realtimeSinceStartup - start);
			this._timeSpentCheckingIslandEmpty = 0.0f;

			this._timeSpentGettingDisconnectedBlocks = 0.0f;
		}
	}


	/// <summary>
	/// Returns null when no block has that index; Vector3 == compares within a small tolerance.
	/// </summary>
	public BaseBlockClass blockWithKey(Vector3 key_) {
		return this.blocks.FirstOrDefault(x => x.indexInLevel == key_);
	}

	//there is no real need for vector3 but it may have benefits in the future
	private Vector3 assumeBlockIndex(BaseBlockClass block_) {
		// Scales world position into grid units and rounds each axis: with inverseBlockSize
		// (0.5,0.5,0.5), position (4.2,2,0) scales to (2.1,1,0) and rounds to (2,1,0).
		Vector3 block_index = Vector3.Scale(block_.transform.position, GlobalVariables.instance.inverseBlockSize);

		return new Vector3(Mathf.Round(block_index.x), Mathf.Round(block_index.y), Mathf.Round(block_index.z));
	}

	/// <summary>
	/// Replaces every block with a new one of the same type at the same index, copying state from
	/// the old block with set.
	/// </summary>
	public void refreshBlocks() {
		this.OnRefreshBlocks();


		List<BaseBlockClass> oldBlockCollection = new List<BaseBlockClass>(this.blocks);


		BaseBlockClass[] newSwapBlocks = new BaseBlockClass[this.blocks.Count];
		this.blocks.Clear();


		for (int i = 0; i < oldBlockCollection.Count; i++) {
			Vector3 blockindex = oldBlockCollection[i].indexInLevel;
			BlockType type = oldBlockCollection[i].typeOfBlock;


			BaseBlockClass newblock = this.parentLevel.addBlockAt(blockindex, type, null);


			newblock.set(oldBlockCollection[i]);


			newSwapBlocks[i] = newblock;
		}




		// Goal islands also rebuild each new block's mesh from its neighbours in the level.
		if (this.type == IslandType.GOAL_ISLAND && this.parentLevel != null) {
			foreach (BaseBlockClass block in newSwapBlocks) {
				if (block != null) {
					block.setMesh(this.parentLevel.blockNeighbours(block.indexInLevel));
				}
			}
		}


		// Old blocks are destroyed only after all replacements exist, so the copied list stays
		// valid for the whole loop.
		for (int i = 0; i < oldBlockCollection.Count; i++) {
			DestroyImmediate(oldBlockCollection[i].gameObject);
		}


		this.checkIslandEmpty();
	}

	protected virtual void OnRefreshBlocks() {}
	//+++++++++++++++++++++++++++

	public void absorbIsland(BaseIslandClass other_) {
		// Absorbing itself would add to the very list being enumerated and then destroy this
		// island.
		if (this == other_) {
			return;
		}


		if (other_.blocks != null) {	
			foreach (BaseBlockClass block in other_.blocks) {
				this.attachBlock(block);
			}
		}

		// other_ leaves the level's island list before its GameObject is destroyed.
		other_.informParent();

		DestroyImmediate(other_.gameObject);
	}

	/// <summary>
	/// OnIslandDeath is called after the removal, so the level already sees the shorter list.
	/// </summary>
	public void informParent() {
		if (this.parentLevel != null) {
			this.parentLevel.Islands.Remove(this);
			this.parentLevel.OnIslandDeath();
		}
	}
}
