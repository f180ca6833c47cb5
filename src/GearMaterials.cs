using UnityEngine;
using Gameplay;

/// <summary>
/// Lazily created singleton holding the team gear materials; LoadGearMaterials must run before any
/// getter is used.
/// </summary>
public class GearMaterials {
    #region fields

    // there are currently 4 pieces of gear that use ballgood material
    // white is ordered by shoulder pad order, then helmet
    private Material[] _whiteGear;
    // there are 3 pieces of gear that use baddest material
    // red is ordered by shoulder pad order, then helmet
    private Material[] _blackGear;

    #endregion


    #region construct
    // my singleton pattern
    private static GearMaterials INSTANCE;
    // make the constructor private
    private GearMaterials () {
    }
    public static GearMaterials Instance {
        get {
            if (INSTANCE == null) {
                INSTANCE = new GearMaterials();
            }
            return INSTANCE;
        }
    }
#endregion
    
    #region interface
    
    public bool IsLoaded { get { return _whiteGear != null && _blackGear != null; } }
    public void LoadGearMaterials (string whiteGearPath_, string blackGearPath_) {
        // Resources.LoadAll returns an empty array for a path with nothing in it, so IsLoaded can
        // be true while the getters still throw.
        _whiteGear = Resources.LoadAll<Material>(whiteGearPath_);
        _blackGear = Resources.LoadAll<Material>(blackGearPath_);
    }

    public Material getHelmetMaterial (Team team_) {
        switch (team_) {
            case Team.RED_TEAM :
                // Index 4 is the helmet, coming after the four shoulder pads, so each folder needs
                // at least five materials.
                return _blackGear[4];
            case Team.BLUE_TEAM :
                return _whiteGear[4];
                // we don't have per index materials for this yet
            default :
                throw new System.ArgumentException("you can only get helmet material for one of the teams. arg is: " + team_);
        }
    }

    // playerIndex_ = 1, 2, 3 or 4
    public Material getShoulderPadMaterial (Team team_, int playerIndex_) {
        switch (team_) {
            case Team.RED_TEAM:
                // Player index 1 to 4 maps to array slots 0 to 3; any other value is out of range.
                return _blackGear[playerIndex_ - 1];
            case Team.BLUE_TEAM:
                return _whiteGear[playerIndex_ - 1];
            default:
                throw new System.ArgumentException("you can only get material for one of the teams. arg is: " + team_);
        }
    }
#endregion
}
