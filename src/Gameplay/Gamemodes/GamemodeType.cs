/*
 * Enumerates the selectable gamemodes, each identified by one enum value.
 */
namespace Gameplay.Gamemodes {

    public enum GamemodeType { DEATHMATCH, KING_OF_THE_HILL, NOOTBALL}

}
