using UnityEngine;

public class UsePickupAbility : BaseAbilityClass {
    /// <summary>
    /// Class used to display player statistics; the use count is the number of pickups used.
    /// </summary>
    public class UsePickupAbilityData : UsageData {
        public UsePickupAbilityData() { }
    }

    private UsePickupAbilityData _data;
    /// <summary>
    /// The powerup taken from a pickup balloon. It is the prefab the balloon stored, so using it
    /// spawns a copy.
    /// </summary>
    private BasePowerupClass _heldPowerup;

    #region properties / overrides
    public override UsageData abilityData {
        get {
            return _data;
        }

        protected set {
            _data = value as UsePickupAbilityData;
        }
    }

    public override AbilityType typeOfAbility {
        get {
            return AbilityType.USE_PICKUP;
        }
    }

    protected override string TriggerName {
        get {
            return "triggerUsePickup";
        }
    }

    public override MyInput.Action AssociatedButton {
        get {
            return MyInput.Action.USE_PICKUP;
        }
    }

    public BasePowerupClass heldPowerup { get { return _heldPowerup; } }

    PopupAnimationControl popup { get { return Owner.GetComponentInChildren<PopupAnimationControl>(); } }
    #endregion

    /// <summary>
    /// Only usable while a powerup is held.
    /// </summary>
    public override bool canUse() {
        return base.canUse() && _heldPowerup != null;
    }

    #region event callbacks
    protected override void OnSet(PlayerClass owner_) {
        UsageData data = owner_.statistics.getAbilityData(typeOfAbility);
        if (data != null) {
            _data = data as UsePickupAbilityData;
        } else {
            _data = new UsePickupAbilityData();
        }
    }

    /// <summary>
    /// Puts a powerup in the inventory, replacing any held one, and shows it on the HUD and over
    /// the player.
    /// </summary>
    public void setPowerup(BasePowerupClass powerup_) {
        _heldPowerup = powerup_;
        if (Owner.playerGUI != null) {
            Owner.playerGUI.addToInventory(powerup_);
        }
        if (popup != null) {
            popup.triggerAnimation(powerup_.type);
        }
    }

    /// <summary>
    /// Spawns the held powerup at the player and starts it, the same calls the football mode makes
    /// on its ball.
    /// </summary>
    protected override void OnActivate() {
        GameObject powerupObject = Instantiate(_heldPowerup.gameObject, Owner.centerOfWeight, Owner.transform.rotation);
        BasePowerupClass powerup = powerupObject.GetComponent<BasePowerupClass>();
        powerup.set(Owner);
        powerup.gameObject.SetActive(true);
        powerup.activate();

        clearPowerup();
    }

    protected override void OnDeactivate() { }

    /// <summary>
    /// A held powerup is lost on death.
    /// </summary>
    public override void OnPlayerDeath() {
        base.OnPlayerDeath();
        clearPowerup();
    }

    private void clearPowerup() {
        _heldPowerup = null;
        if (Owner.playerGUI != null) {
            Owner.playerGUI.clearInventory();
        }
        if (popup != null) {
            popup.clearInventory();
        }
    }
    #endregion
}
