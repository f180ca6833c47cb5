/*
 * A pickup in the world that holds a powerup. `set` starts a timed despawn, and `takeBalloon`
 * hands over the powerup and destroys the object. `OnDestroy` then picks a sound and a particle
 * effect by which of the two flags was raised first. `SpawnPE` creates each effect detached from
 * the pickup and schedules its own cleanup.
 */
using UnityEngine;

public class BasePickupClass : MonoBehaviour
{
    private float _spawnTime;
    private float _lifeTime;

    [SerializeField]
    private string OnPickupDisappear;
    [SerializeField]
    private string OnPickupSound;
    [SerializeField]
    private string OnPickupSpawn;


    [SerializeField]
    private GameObject OnPickupSpawnPE = null;
    [SerializeField]
    private GameObject OnPickupTakenPE = null;
    [SerializeField]
    private GameObject OnPickupDespawnPE = null;
    [SerializeField]
    private Vector3 peOffset;

    [SerializeField]
    private BasePowerupClass _storedPowerup;
    private bool _wasPickedUp = false;
    private bool _wasDeflated = false;


    public float energyValue
    {
        get
        {
            return GlobalVariables.instance.pickupEnergyValue;
        }
    }

    public BasePowerupClass StoredPowerup
    {
        get
        {
            return _storedPowerup;
        }
    }

    public bool Taken
    {
        get
        {
            return _wasPickedUp;
        }
    }

    /// <summary>
    /// Only this call schedules the despawn; a pickup never given `set` stays until taken.
    /// </summary>
    public void set(float lifeTime_)
    {
        _lifeTime = lifeTime_;
        _spawnTime = Time.time;
        Invoke("killByDespawn", lifeTime_);
    }

    private void Start()
    {
		if ((OnPickupSpawn != string.Empty) && OnPickupSpawn != string.Empty)
		{
			AudioManager.instance.playSound(OnPickupSpawn, transform.position);
		}
		SpawnPE(OnPickupSpawnPE);
    }

    public BasePowerupClass takeBalloon()
    {
        AudioManager.instance.playSound(OnPickupSound, transform.position);

        // The flag must be raised before `Destroy` because `OnDestroy` reads it, choosing the
        // taken effect and skipping the disappear sound.
        _wasPickedUp = true;
        Destroy(gameObject);
        return _storedPowerup;
    }

    private void killByDespawn()
    {
        _wasDeflated = true;
        Destroy(gameObject);
    }

    /// <summary>
    /// Also runs when the object goes away by other means; with neither flag raised, the disappear
    /// sound plays but no effect spawns.
    /// </summary>
    private void OnDestroy()
    {
		if (!_wasPickedUp && OnPickupDisappear != string.Empty && OnPickupDisappear != string.Empty)
		{
			AudioManager.instance.playSound(OnPickupDisappear, transform.position);
		}

        if(_wasPickedUp)
        {
            SpawnPE(OnPickupTakenPE);
            print("was picked up?");
        }
        else if(_wasDeflated)
        {
			SpawnPE(OnPickupDespawnPE);
		}
    }

	private void SpawnPE(GameObject pe_)
	{
		if (pe_ != null)
		{
			GameObject peInstance = Instantiate(pe_, transform.position + peOffset, pe_.transform.rotation);

			ParticleSystem peRef_ = peInstance.GetComponent<ParticleSystem>();
			float duration_ = 5f;
			if (peRef_ != null)
			{
				// The effect outlives its nominal duration by half, e.g. a 2 second system is
				// removed after 3 seconds; without a ParticleSystem it lasts 5 seconds.
				duration_ = peRef_.duration * 1.5f;
			}
			Destroy(peInstance, duration_);
		}
	}
}
