using UnityEngine;
using Gameplay.Gamemodes;

namespace Gameplay
{
    /// <summary>
    /// Everything a match starts from: the level, the players in their slots and the rules. The
    /// setup menus (or the main menu's quick start) make it and LevelClass plays it.
    /// </summary>
    public class GameData
    {
        /// <summary>
        /// One player's choices. playerIndex and controllerIndex start at 1.
        /// </summary>
        public class PlayerData
        {
            public int characterIndex;
            public int playerIndex;
            public int controllerIndex;
            public int skinIndex;
            public Team team;

            public PlayerData(int characterIndex_, int playerIndex_, int controllerIndex_, int skinIndex_, Team team_)
            {
                characterIndex = characterIndex_;
                playerIndex = playerIndex_;
                controllerIndex = controllerIndex_;
                skinIndex = skinIndex_;
                team = team_;
            }

            /// <summary>
            /// Steps through the player prefabs and wraps, so the last character is followed by the
            /// first.
            /// </summary>
            public void nextCharacter()
            {
                characterIndex = (characterIndex + 1) % GlobalVariables.instance.playerPrefabs.Length;
            }

            public void previousCharacter()
            {
                int count = GlobalVariables.instance.playerPrefabs.Length;
                characterIndex = (characterIndex - 1 + count) % count;
            }
        }

        public GameObject levelPrefab;
        /// <summary>
        /// One entry per player slot (maxPlayerCount long); empty slots are null.
        /// </summary>
        public PlayerData[] playerData;
        public int playerCount;
        public GamemodeType gameModeType;
        public WinCondition winCondition;
        public bool teamsEnabled;
        /// <summary>
        /// 0 means unlimited lives.
        /// </summary>
        public uint startingLives;
        /// <summary>
        /// In minutes; 0 means no time limit.
        /// </summary>
        public float startingTime;
        /// <summary>
        /// 0 means no score limit.
        /// </summary>
        public int scoreLimit;

        public GameData(GameObject levelPrefab_, PlayerData[] playerData_, int playerCount_, GamemodeType gameModeType_, WinCondition winCondition_,
                        bool teamsEnabled_, uint startingLives_, float startingTime_, int scoreLimit_)
        {
            levelPrefab = levelPrefab_;
            playerData = playerData_;
            playerCount = playerCount_;
            gameModeType = gameModeType_;
            winCondition = winCondition_;
            teamsEnabled = teamsEnabled_;
            startingLives = startingLives_;
            startingTime = startingTime_;
            scoreLimit = scoreLimit_;
        }
    }
}
