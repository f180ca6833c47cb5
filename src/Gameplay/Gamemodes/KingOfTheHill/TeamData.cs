/*
 * Keeps one team's players and its capture progress for the current hill. Progress stays within 0
 * to 1. progressCapture raises it and records the time, and reverseCapture lowers it and clears
 * HasCaptured once it reaches zero. OnResetCurrentHill zeroes it and calls OnPlayerExitHill for
 * every player still on the hill. IsReigning and Ousted are read from that same value at its two
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Gameplay.Gamemodes.KingOfTheHill
{
    [Serializable]
    public class TeamData
    {
        public TeamData()
        {
            _players = new List<PlayerData>();
        
            _captureProgress = 0;

            _hasCaptured = false;
        }
        public float CaptureProgress
        {
            get { return _captureProgress; }
        }

        public bool HasCaptured
        {
            get { return _hasCaptured; }
            set { _hasCaptured = value; }
        }

        public bool IsOnIsland
        {
            // False for a team with no players, since Any finds no match.
            get { return _players.Any(x => x.IsOnHill == true); }
        }



        /// <summary>
        /// Picks the player whose getLastTimePlayerLeftHill is largest and keeps the earlier one on
        /// ties. The team must have at least one player, or reading _players[0] throws.
        /// </summary>
        public PlayerData getLastPlayerOnIsland()
        {
            PlayerData temp = _players[0];
            for (int i = 1; i < _players.Count; i++)
            {
                if (_players[i].getLastTimePlayerLeftHill() > temp.getLastTimePlayerLeftHill())
                {
                    temp = _players[i];
                }
            }
            return temp;
        }

        public void AddPlayer(PlayerClass player_)
        {
            _players.Add(new PlayerData(player_));
        }
        public PlayerData getPlayerData(int index)
        {
            return _players[index];
        }
        public PlayerData getPlayerData(PlayerClass player_)
        {
            // Returns null when the player was never added to this team.
            return _players.FirstOrDefault(x => x.Player == player_);
        }
        public IEnumerable<PlayerData> getAllPlayers()
        {
            return _players;
        }
        public IEnumerable<PlayerData> getPlayersOnHill()
        {
            return _players.Where(x => x.IsOnHill == true);
        }

        public float LastTimeCaptureProgressed
        {
            get { return _lastTimeCaptureProgressed; }
        }
        public void progressCapture(float value_)
        {
            // Negative input is treated as zero, so this never lowers progress; 0.8 plus 0.5
            // clamps to 1. The time stamp is updated even when progress does not change.
            _captureProgress = Mathf.Clamp01(_captureProgress + Mathf.Max(value_, 0));
            _lastTimeCaptureProgressed = Time.time;
        }
        public void reverseCapture(float value_)
        {
            // Mirror of progressCapture: 0.2 minus 0.5 clamps to 0, which also clears HasCaptured
            // below.
            _captureProgress = Mathf.Clamp01(_captureProgress - Mathf.Max(value_, 0));
            if (_captureProgress <= 0)
            {
                _hasCaptured = false;
            }
        }
        public void OnResetCurrentHill()
        {
            _captureProgress = 0;
            _hasCaptured = false;
            _players.ForEach(x =>
                {
                    if (x.IsOnHill)
                    {
                        x.OnPlayerExitHill();
                    }
                });

        }

        public bool IsReigning
        {
            get { return _captureProgress >= 1; }
        }

        public bool Ousted
        {
            get { return _captureProgress <= 0; }
        }

        public Team getTeam()
        {
            // The team is read from the first player only, so an empty team throws here.
            return _players[0].Player.playerData.team;
        }

        [SerializeField]
        private List<PlayerData> _players;
        [SerializeField]
        private float _captureProgress;
        [SerializeField]
        private float _lastTimeCaptureProgressed;
        /// <summary>
        /// Unlike the other fields, this one is not serialized.
        /// </summary>
        private bool _hasCaptured;
    }
}
