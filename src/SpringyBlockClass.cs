/*
 * A movable block that belongs to a springy island when it is parented under a SpringyIslandClass.
 * It connects only to other springy blocks. Forces go to the island when there is one; otherwise
 * they go to the block's own rigidbody, which gets a drag of 2 at start.
 */
using UnityEngine;

public class SpringyBlockClass : BaseBlockClass {

    private Rigidbody _body;

    #region properties
    public override BlockType typeOfBlock {
        get { 
            return BlockType.SPRINGY_BLOCK;
        } 
    }

    public override bool isEditable {
        get { return true; }
    }

    public SpringyIslandClass parent {
        get { return transform.parent == null? 
                null:
                (transform.parent.GetComponent<SpringyIslandClass>());
            }
    }

    public override bool isStatic {
        get { return false; }
    }

    #endregion
    #region method

    /// <summary>
    /// Only the block type is checked, not the base rule.
    /// </summary>
    protected override bool canConnectTo(BaseBlockClass block_) {
        return (block_.typeOfBlock == BlockType.SPRINGY_BLOCK);
    }

    public override void set(BaseBlockClass block_) {
        var springyBlock = block_ as SpringyBlockClass;
        if(springyBlock == null) {
            return;
        }
        // A block not (yet) under a springy island has no island settings to give or take.
        if(parent != null && springyBlock.parent != null) {
            // Copying island settings changes the whole island that this block belongs to, not
            // just this block.
            parent.constraints = springyBlock.parent.constraints;
            parent.normalizedForce = springyBlock.parent.normalizedForce;
        }
        base.set(block_);
    }

    protected override void OnStart() {    
        _body = GetComponent<Rigidbody>();
        _body.drag = 2f;
    }

    /// <summary>
    /// When the block has no island and no rigidbody, the force is dropped.
    /// </summary>
    public void applyForce(Vector3 force_) {
        if(parent is SpringyIslandClass) {
            parent.applyForce(force_);
        } else if(_body != null) {
            _body.AddForce(force_);
        }
    }
    #endregion
}
