/*
 * Runs a non-static, editable block that joins only other moving blocks and copies state only from
 * another moving block.
 */
using UnityEngine;

public class MovingBlockClass : BaseBlockClass {
  public override BlockType typeOfBlock {
    get { return BlockType.MOVING_BLOCK; }
  }

  public override bool isEditable {
    get { return true; }
  }

  public override bool isStatic {
    get { return false; }
  }

  protected override bool canConnectTo(BaseBlockClass block_) {
    return block_.typeOfBlock == BlockType.MOVING_BLOCK && base.canConnectTo(block_);
  }

  public override void set(BaseBlockClass block_) {
    var movingBlock = block_ as MovingBlockClass;
    // A null or non-moving source is logged and leaves this block unchanged.
    if (movingBlock == null) {
      Debug.Log("tried to set movingblock with null or not moving block");
      return;
    }
    base.set(block_);
  }
}
