using UnityEngine;

namespace Gameplay.Gamemodes
{
    /// <summary>
    /// Plain brawl: pickups spawn over time, and the match ends by the score, lives or time rules of
    /// the level.
    /// </summary>
    public class DeathmatchGamemode : Gamemode
    {
        [SerializeField]
        private ScoreValues _scoreData;

        public override GamemodeType Type
        {
            get { return GamemodeType.DEATHMATCH; }
        }

        public override ScoreValues ScoreData
        {
            get { return _scoreData; }
        }
    }
}
