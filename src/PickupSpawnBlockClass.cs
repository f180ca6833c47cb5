/*
 * Handles a spawn point for pickups that is not solid, never joins any block, sits on the Spawn
 * layer and has no mesh, material or lid.
 */
using UnityEngine;

public class PickupSpawnBlockClass : BaseBlockClass {
  public override BlockType typeOfBlock {
    get { return BlockType.PICKUP_SPAWN_POINT; }
  }

  protected override bool canConnectTo(BaseBlockClass block_) {
    return false;
  }

  private bool _isOccupied;
  public override bool isEditable {
    get { return base.isEditable; }
  }

  public override bool isSolid {
    get { return false; }
  }

  public bool IsOccupied {
    get { return _isOccupied; }
  }

  public void Use(float coolDown_) {
    // Clears itself after coolDown_ seconds; calling Use again before then schedules a second
    // clear, and whichever runs first frees the point.
    _isOccupied = true;
    Invoke("unOccupy", coolDown_);
  }

  private void unOccupy() {
    _isOccupied = false;
  }

  public override void setMesh(BaseBlockClass[] neighbours_) {
  }

  public override void setMaterial(Material mat_) {
  }

  public override void setLid(GameObject lidPrefab_) {
  }

  public override Material getMaterial() {
    return null;
  }

  protected override int preferredLayer {
    get { return LayerMask.NameToLayer("Spawn"); }
  }
}
