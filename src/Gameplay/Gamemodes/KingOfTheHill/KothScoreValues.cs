using System;
using UnityEngine;

namespace Gameplay.Gamemodes.KingOfTheHill
{
    /// <summary>
    /// The team holding the hill earns PointsPerSec, shared among its members on it.
    /// </summary>
    [Serializable]
    public class KothScoreValues : ScoreValues
    {
        [SerializeField]
        private float _pointsPerSec;

        public float PointsPerSec
        {
            get { return _pointsPerSec; }
        }
    }
}
