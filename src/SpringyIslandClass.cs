/*
 * An island held in place by a spring. Each `FixedUpdate` cancels gravity and pulls the body
 * toward `_targetPosition` with a force proportional to distance times `normalizedForce`, scaled
 * by mass. The rigidbody constraints round-trip as text labels through `stringifiedConstraints`;
 * `parseIsland` writes the force and label after the base data, and `setData` reads them back.
 * `OnAwake` gives the island one rigidbody and removes the bodies of its blocks.
 */
using System;
using UnityEngine;
using System.Linq;

public class SpringyIslandClass : BaseIslandClass
{
    private Rigidbody _body;
    [SerializeField]
    private Vector3 _targetPosition;
    [SerializeField]
    private float _normalizedForce = 250;

	/// <summary>
	/// Every entry freezes Z position and rotation; "lock none" still keeps the island in its
	/// plane.
	/// </summary>
	public static readonly MyCollections.Pair<string, RigidbodyConstraints>[] stringifiedConstraints = new[]
    {
		new MyCollections.Pair<string,RigidbodyConstraints>("lock all",RigidbodyConstraints.FreezeAll),
		new MyCollections.Pair<string,RigidbodyConstraints>("lock horizontal",RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation),
		new MyCollections.Pair<string,RigidbodyConstraints>("lock vertical",RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation),
		new MyCollections.Pair<string,RigidbodyConstraints>("lock none",RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation),
    };

    public override IslandType type
    {
        get
        {
            return IslandType.SPRINGY_ISLAND;
        }
    }

    public float normalizedForce
    {
        get
        {
            return _normalizedForce;
        }
        set
        {
            _normalizedForce = value;
        }
    }

    public RigidbodyConstraints constraints
    {
        get
        {
            return _body.constraints;
        }
        set
        {
            _body.constraints = value;
        }
    }


    protected override void OnAwake()
	{
        _body = gameObject.getOrAddComponent<Rigidbody>();
		_body.drag = 2;
		_body.collisionDetectionMode = CollisionDetectionMode.Continuous;

		foreach (BaseBlockClass bb in blocks)
        {
			if (bb.typeOfBlock == BlockType.SPRINGY_BLOCK)
			{
				(bb as SpringyBlockClass).enabled = false;
                Destroy(bb.GetComponent<Rigidbody>());
            }
			else
			{
				Debug.LogError("a springy island contained something other than springyblock (wut)");
			}
		}
	}

    protected override void OnSet()
    {
        OnBlocksUpdated();
        base.OnSet();
    }

    protected override void OnReset()
    {
        base.OnReset();
        _body.velocity = Vector3.zero;
        _body.position = Vector3.zero;
    }

	private void FixedUpdate()
	{
		applyForce(-Physics.gravity * _body.mass);


		Vector3 differential = _body.position - _targetPosition;
		float distance = differential.magnitude;
		// Returning at zero distance also avoids dividing by zero on the next line.
		if (distance == 0)
			return;
		Vector3 direction = differential / distance;
		// For example, `normalizedForce` 250 at distance 0.1 gives 25 per unit of mass, pointed
		// back toward the target.
		float force = normalizedForce * distance;
		applyForce(-direction * force * _body.mass);
	}

    protected override void OnBlocksUpdated()
    {
        base.OnBlocksUpdated();
    }

	public void applyForce(Vector3 force_)
	{
		_body.AddForce(force_);
	}

	public override string parseIsland()
    {
        // With the defaults this appends " 250 lock none" to the base data.
        return base.parseIsland() + " " + normalizedForce + " " + stringifiedConstraints.FirstOrDefault(x => x.second == constraints).first;
    }

    public override void setData(string str_)
    {
        base.setData(str_);
        // `setData` can run before `OnAwake`, so the body is fetched here if needed.
        if (_body == null)
        {// if onAwake hasn't been called!
            _body = gameObject.getOrAddComponent<Rigidbody>();
        }

        float normalizedForceOut_;
        // Everything after the first space is the label, so multi-word labels such as "lock none"
        // stay whole.
        string constraintsString = str_.Substring(str_.IndexOf(' ') + 1);

        constraints = stringToConstraints(constraintsString);
        string normalizeForceComponent = str_.Substring(0, str_.IndexOf(' '));
        // A number that fails to parse leaves `normalizedForce` unchanged.
        if (float.TryParse(normalizeForceComponent, out normalizedForceOut_))
        {
            normalizedForce = normalizedForceOut_;
        }
    }

    private static RigidbodyConstraints stringToConstraints(string text)
    {
        print("shits and giggles");
        return stringifiedConstraints.FirstOrDefault(x => x.first == text).second;
    }

}
