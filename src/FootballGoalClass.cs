/*
 * When a collider tagged Football enters this trigger, every player of the serialized enemy team
 * is awarded a kill with no victim.
 */
using UnityEngine;
using Gameplay;

public class FootballGoalClass : MonoBehaviour {
	[SerializeField]
	private Team _enemyTeam;
		

	private void OnTriggerEnter(Collider col_) {
		if (col_.tag == "Football") {
			PlayerClass[] enemyPlayers = LevelClass.Instance.playersOfTeam(this._enemyTeam);

			foreach (PlayerClass player in enemyPlayers) {
				player.awardKill(null);
			}
		}
	}
}
