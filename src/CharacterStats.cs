/*
 * Holds one character's tuning values for shooting, energy, movement and stun, plus the names used
 * to find its skin assets, and builds that character's skin list on demand. The skins getter loads
 * the array the first time it is read. loadSkins stores one SkinData per entry of skinNames,
 * followed by the red-team skin and then the blue-team skin. Each SkinData pulls its portraits and
 * materials from Resources folders.
 */
using UnityEngine;

[System.Serializable]
public class CharacterStats
{
    public float shootCooldown;
    public float shotBaseForce;
    public float shotChargeMod;
    public float shotRange;
    public float shotSpeed;
    public float shotPushback;
    public float shotEnergyCost;
    public float shotEnergyValue;
    public float chargedPushbackMod;
    public float chargedShotEnergyCost;
    public float shieldMinTime;
    public float energyBarDrainRate;
    public float energyBarRefillRate;
    public float energyBarRefillDelay;
    public float energyBarDeviationRate;
    public float chargedEnergybarDeviationRate;
    public float energyBarDeviationDelay;
    public float minLedgeGrabEnergy;
    public float chargeRegainRate;
    public float jumpSpeed;
    public float firstJumpGracePeriod;
    public float airspeedModifier;
    public float moveAccelerationForce;
    public float maxMoveSpeed;
    public float rotationSpeed;
    public float aimRotateSpeed;
    public float stunDurationOnHit;

    public string characterName;
    public string deathSoundPath;
    public string shootSoundPath;
    public Material statsPlaneMaterial;

    public string[] skinNames;
    public string redTeamSkinName;
    public string blueTeamSkinName;

    private SkinData[] _skins;
    public SkinData[] skins
    {
        get
        {
            // After one load the array has at least two entries, so later reads return the cached
            // array without touching Resources again.
            if (_skins == null || _skins.Length == 0)
            {
                loadSkins();
            }
            return _skins;
        }
    }

    public void loadSkins()
    {
        // Two extra slots follow the regular skins: with 3 names the array has length 5, with red
        // at index 3 and blue at index 4. skinNames must be set before this runs.
        _skins = new SkinData[skinNames.Length + 2];
        for (int i = 0; i < skinNames.Length; i++)
        {
            // Every skin of this character shares the base path "Player/" plus characterName;
            // SkinData appends the asset subfolder and the skin name.
            _skins[i] = new SkinData("Player/" + characterName, skinNames[i]);
        }
        _skins[skinNames.Length + 0] = new SkinData("Player/" + characterName, redTeamSkinName);
        _skins[skinNames.Length + 1] = new SkinData("Player/" + characterName, blueTeamSkinName);
    }

    [System.Serializable]
    public class SkinData
    {
        public SkinData(string path_, string name_)
        {
            name = name_;
            winPortraits = Resources.LoadAll<Sprite>(path_ + "/Portraits/WinPortraits/" + name_);
            defaultPortraits = Resources.LoadAll<Sprite>(path_ + "/Portraits/DefaultPortraits/" + name_);
            previewPortraits = Resources.LoadAll<Sprite>(path_ + "/Portraits/PreviewPortraits/" + name_);
            mats = Resources.LoadAll<Material>(path_ + "/PlayerGraphics/Materials/" + name_);

            // Each of the four folders is expected to hold exactly four assets. Any other count
            // only logs the four counts, and the SkinData keeps whatever was loaded.
            if (winPortraits.Length != 4 || defaultPortraits.Length != 4 || previewPortraits.Length != 4 || mats.Length != 4)
            {
                Debug.LogError("load of skin " + name_ + " failed! " + winPortraits.Length + ", " + defaultPortraits.Length + ", " + previewPortraits.Length + ", " + mats.Length);
            }
        }
        public string name;
        public Sprite[] winPortraits;
        public Sprite[] defaultPortraits;
        public Sprite[] previewPortraits;
        public Material[] mats;
    }
}
