/*
 * An island driven by physics that travels between serialized waypoints. It accelerates up to
 * `maxSpeed`, brakes so that it stops on each waypoint, rests for a delay, and then heads for the
 * next one. Each `FixedUpdate` collects a gravity-cancelling term plus an accelerate or brake term
 * and applies them as a single velocity change. On arrival the body turns kinematic and the
 * component disables itself, so physics steps pause until `awakeFromRest` runs through `Invoke`.
 * `endGoesToStart` chooses between back-and-forth travel and looping.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MovingIslandClass : BaseIslandClass
{
	[SerializeField]
	private WayPoint[] wayPoints = null;
	[SerializeField]
	private float maxSpeed = 1f;
	[SerializeField]
	private float acceleration = .1f;
	[SerializeField]
	private bool endGoesToStart = false;

	[System.Serializable]
	private struct WayPoint
	{
		public Vector3 position;
		public float delay;

		public WayPoint(Vector3 position_, float delay_)
		{
			position = position_;
			delay = delay_;
		}

		/// <summary>
		/// This conversion is what lets a waypoint be passed straight to `MovePosition`.
		/// </summary>
		public static implicit operator Vector3(WayPoint wp_)
		{
			return wp_.position;
		}

	}

	private int _lastWayPointIndex;
	private int _nextWayPointIndex;
	private Rigidbody _body;

	private bool _movingUp = false;

	private float _timeOfArrival;

	private void firstInitialize()
	{
		_body = GetComponent<Rigidbody>();
		_body.useGravity = true;
		_body.isKinematic = false;
	}

    public override IslandType type
    {
        get
        {
            return IslandType.MOVING_ISLAND;
        }
    }

    /// <summary>
    /// A null body marks the first enable, so setup and `start` run only once.
    /// </summary>
    protected override void OnOnEnable()
    {
        if (_body == null)
        {
            firstInitialize();
            start();
        }
    }

	protected override void OnReset()
	{
        base.OnReset();
		_body.velocity = Vector3.zero;
		_body.position = Vector3.zero;
	}

	private void start()
	{
        // With fewer than two waypoints the island is disabled and gravity turned off, so it stays
        // put.
        if (wayPoints != null && wayPoints.Length > 1)
        {
            // Next index 0 means the island first travels to waypoint 0.
            _lastWayPointIndex = -1;
            _nextWayPointIndex = 0;
            _movingUp = true;
        }
        else
        {
            enabled = false;
            _body.useGravity = false;
        }
	}

	/// <summary>
	/// With three waypoints the order is 0,1,2,1,0,1,… when back-and-forth, and 0,1,2,0,1,2,… with
	/// `endGoesToStart`.
	/// </summary>
	private int getNextWayPointIndex(int currentWayPointIndex_)
	{
		//if it's at the end
		if (currentWayPointIndex_ == wayPoints.Length - 1)
		{
			// if it started moving upwards
			if (_movingUp)
			{
				//if we want it to start at 0
				if (endGoesToStart)
				{
					return 0;
				}
				else
				{
					_movingUp = false;
					return currentWayPointIndex_ - 1;
				}
			}
			else //it's started at the start and finished at the end
			{
				return currentWayPointIndex_ - 1;
			}
		}

		//if it's at the start
		if (currentWayPointIndex_ == 0)
		{
			if (_movingUp)
			{
				return 1;
			}
			else
			{
				if (endGoesToStart)
				{
					return wayPoints.Length - 1;
				}
				else
				{
					_movingUp = true;
					return 1;
				}
			}
		}

		return currentWayPointIndex_ + (_movingUp ?
				1 :
				-1);
	}

	public Vector3 distanceLeft
	{
        get
        {
            return wayPoints[_nextWayPointIndex].position - _body.position;
        }
	}

	public Vector3 currentDirection// the normalized direction relative to current velocity
	{
		get
		{
			return _body.velocity.normalized;
		}
	}

	public Vector3 nextMove
	{
		get
		{
			return _body.velocity * Time.fixedDeltaTime;
		}
	}

	public Vector3 targetDirection// then directional answer we want to head towards
	{
		get
		{
			return (wayPoints[_nextWayPointIndex].position - _body.position).normalized;
		}
	}

	public float totalStoppingDistance()
	{
		float stoppingDistance = 0;
		float currentSpeed = _body.velocity.magnitude;

		float breakTime = currentSpeed / acceleration;
		// Computed as speed squared over twice the acceleration; speed 1 and acceleration 0.1 give
		// 10 × 1 / 2 = 5.
		stoppingDistance = breakTime * currentSpeed / 2;

		return stoppingDistance;
	}


	private void FixedUpdate()
	{
		if (wayPoints == null || wayPoints.Length == 0 || _body == null)
		{
			return;
		}

		Vector3 force = Vector3.zero;

		renderDebug();

		// Adds back, as a velocity change, what gravity adds each step, since `useGravity` stays
		// on while moving.
		force += -Physics.gravity * Time.fixedDeltaTime;
		// if I've reached the target
		if (_body.position == wayPoints[_nextWayPointIndex].position)
		{
			OnArrive();
		}
		// if the distance to the target is longer than the distance I'd travel if I was speeding up in the direction towards the target in a single frame
		else if (distanceLeft.magnitude - totalStoppingDistance() > (_body.velocity + targetDirection * acceleration).magnitude * Time.fixedDeltaTime)
		{//if I shouldn't start braking//speed up
			// Near the limit only the remaining gap is added, e.g. speed 0.95 with `maxSpeed` 1
			// and acceleration 0.1 adds 0.05.
			if (_body.velocity.magnitude + acceleration >= maxSpeed)
			{
				force += targetDirection * (maxSpeed - _body.velocity.magnitude);
			}
			else
			{
				force += targetDirection * acceleration;
			}
			Debug.DrawLine(_body.position, _body.position + targetDirection * distanceLeft.magnitude, Color.blue);
        }
		// if it is time to brake
		else if (distanceLeft.magnitude <= totalStoppingDistance())
		{
			// When the next step would overshoot, or the island is nearly stopped, velocity is
			// cancelled and the body snaps onto the waypoint.
			if (_body.velocity.magnitude * Time.fixedDeltaTime >= distanceLeft.magnitude)
			{// force moves me past the target
				force += -_body.velocity;
				_body.MovePosition(wayPoints[_nextWayPointIndex]);
				OnArrive();
			}
			else if (_body.velocity.magnitude < acceleration * Time.fixedDeltaTime)
			{

				force += -_body.velocity;
				_body.MovePosition(wayPoints[_nextWayPointIndex]);
				OnArrive();
			}
			else
			{
				force += -_body.velocity.normalized * acceleration;
				Debug.DrawLine(_body.position, _body.position + targetDirection * distanceLeft.magnitude, Color.red);
			}
		}

		// `VelocityChange` ignores mass, so every term above is a direct change in speed.
		_body.AddForce(force, ForceMode.VelocityChange);
	}

	public void OnArrive()
	{
		goToSleep();
		_lastWayPointIndex = _nextWayPointIndex;
		_nextWayPointIndex = getNextWayPointIndex(_lastWayPointIndex);
		// The rest delay is taken from the newly chosen next waypoint, not from the one just
		// reached.
		Invoke("awakeFromRest", wayPoints[_nextWayPointIndex].delay);
	}

	private void goToSleep()
	{
		_body.velocity = Vector3.zero;
		// Kinematic, the body ignores gravity and forces while resting.
		_body.isKinematic = true;
		enabled = false;
	}

	private void awakeFromRest()
	{
		_body.isKinematic = false;
		enabled = true;
	}

	private void renderDebug()
	{
		if (wayPoints != null)
		{
			for (int i = 0; i < wayPoints.Length - 1; i++)
			{
				Debug.DrawLine(wayPoints[i].position, wayPoints[i + 1].position);
			}
			if (endGoesToStart)
			{
				Debug.DrawLine(wayPoints[wayPoints.Length - 1].position, wayPoints[0].position);
			}
		}
	}

	protected override void OnBlocksUpdated()
	{
		base.OnBlocksUpdated();
	}
}
