/*
 * Gives each tree a random animation blend value when it starts.
 */
using UnityEngine;

public class TreeRandAnimator : MonoBehaviour {
	Animator TreeAni;
	float RNGnumber;
	int RandomAnimation;
	
	// Use this for initialization
	void BackgroundAnimator () {
		RNGnumber = Random.Range (0f, 1f);
		// The integer Random.Range excludes its upper bound, so this yields 0 to 3, and the
		// matching branch sets Blend to that value.
		RandomAnimation = Random.Range(0, 4);

		if(RandomAnimation == 0) {
			TreeAni.SetFloat("Blend", 0f);
		}

		if(RandomAnimation == 1) {
			TreeAni.SetFloat("Blend", 1f);
		}

		if(RandomAnimation == 2) {
			TreeAni.SetFloat("Blend", 2f);
		}

		if(RandomAnimation == 3) {
			TreeAni.SetFloat("Blend", 3f);
		}

		if(RandomAnimation == 4) {
			TreeAni.SetFloat("Blend", 4f);
		}
	}
	
	void Start() {
		// The Animator has to be fetched before BackgroundAnimator uses it.
		TreeAni        = this.GetComponent<Animator> ();
		BackgroundAnimator ();
	}
}
