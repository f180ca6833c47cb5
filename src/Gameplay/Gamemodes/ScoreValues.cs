using System;
using UnityEngine;

namespace Gameplay.Gamemodes
{
    /// <summary>
    /// Points a gamemode pays out. Every mode pays the last player standing in a game played for
    /// lives.
    /// </summary>
    [Serializable]
    public class ScoreValues
    {
        [SerializeField]
        private float _lastManStandingValue;

        public float LastManStandingValue
        {
            get { return _lastManStandingValue; }
        }
    }
}
