using System;
using UnityEngine;

namespace Gameplay.Gamemodes.Nootball
{
    /// <summary>
    /// Points for one goal, to the scorer or, for an own goal, to the other team.
    /// </summary>
    [Serializable]
    public class NootballScoreValues : ScoreValues
    {
        [SerializeField]
        private float _pointsPerGoal;

        public float PointsPerGoal
        {
            get { return _pointsPerGoal; }
        }
    }
}
