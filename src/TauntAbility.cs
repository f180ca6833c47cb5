/*
 * Taunt ability that is only usable on the ground; while active it silences jumping, shooting,
 * sucking, pickup use and the other taunt, and freezes movement and look input. Activation also
 * sets the animator's Facing float from the current horizontal direction. OnDeactivate lifts each
 * silence and input lock that OnActivate set.
 */
using System;
using UnityEngine;
using XInputDotNetPure;

public class TauntAbility : BaseAbilityClass
{
    public class TauntAbilityUsageData : BaseAbilityClass.UsageData
    {
        public TauntAbilityUsageData() : base() { }
    }
    //---fields
    [SerializeField]
    MyInput.Action _button;
    [SerializeField]
    String _triggerName;
    [SerializeField]
    AbilityType _abilityType;
    private TauntAbilityUsageData _abilityData = new TauntAbilityUsageData();

    //---properties
    public override BaseAbilityClass.UsageData abilityData
    {
        get { return _abilityData; }
        protected set { _abilityData = value as TauntAbilityUsageData; }
    }
    public override float Duration
    {
        get { return 2; }
    }
    public override MyInput.Action AssociatedButton
    {
        get { return _button; }
    }
    public override BaseAbilityClass.AbilityType typeOfAbility
    {
        get { return _abilityType; }
    }
    /// <summary>
    /// Maps TAUNT1 to TAUNT2 and back, so each taunt can block its counterpart; any other
    /// configured type throws on activate or deactivate.
    /// </summary>
    private AbilityType otherTaunt
    {
        get
        {
            switch (typeOfAbility)
            {
                case AbilityType.TAUNT1: return AbilityType.TAUNT2;
                case AbilityType.TAUNT2: return AbilityType.TAUNT1;
                default: throw new ArgumentException("tauntability abilitytype must be taunt1 or taunt2!");
            }
        }
    }
    protected override string TriggerName
    {
        get { return _triggerName; }
    }

    public override bool canUse()
    {
        // Adds a grounded check on top of the base rules, so a taunt cannot start mid-air.
        return base.canUse() && !Owner.IsInAir();
    }
    protected override void OnSet(PlayerClass owner_)
    { }
    protected override void OnActivate()
    {
        base.OnActivate();
        Owner.silenceAbility(AbilityType.JUMP, true);
		Owner.silenceAbility(AbilityType.SHOOT, true);
		Owner.silenceAbility(AbilityType.SUCK, true);
		Owner.silenceAbility(AbilityType.USE_PICKUP, true);
        // Stops the second taunt from starting while this one is playing.
        Owner.silenceAbility(otherTaunt, true);
        Owner.InputInstance.enableMovement = false;
        Owner.InputInstance.enableLook = false;
        updateFacingValue();
    }
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        Owner.silenceAbility(AbilityType.JUMP, false);
		Owner.silenceAbility(AbilityType.SHOOT, false);
		Owner.silenceAbility(AbilityType.SUCK, false);
		Owner.silenceAbility(AbilityType.USE_PICKUP, false);
        Owner.silenceAbility(otherTaunt, false);
        Owner.InputInstance.enableMovement = true;
        Owner.InputInstance.enableLook = true;
    }
    void updateFacingValue()
    {
        // Falls back from transform forward to look input, then movement input, taking the first
        // non-zero x.
        float direction = transform.forward.x;
        if (direction == 0)
        {
            direction = Owner.lookVector.x;
            if (direction == 0)
                direction = Owner.movementVector.x;
        }
        // Collapses to a sign with zero treated as 1, e.g. forward.x 0 and lookVector.x -0.3 gives
        // -1.
        direction = direction < 0 ? -1 : direction > 0 ? 1 : 1;
        Owner.animator.SetFloat("Facing", direction);
    }
}
