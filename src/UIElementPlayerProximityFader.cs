using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script that changes the transparency of a UI element if a player is near
/// </summary>
public class UIElementPlayerProximityFader : MonoBehaviour
{
    private bool debug = false;    //set to true if messages are needed

    [SerializeField]
    private float _minimumOpacity;

    private Image[] _allImages;

    [SerializeField]
    private float _distanceTreshold;

    void Start () {

        _allImages = GetComponentsInChildren<Image>();

        if(debug)
        {
            print("there are " + _allImages.Length + " images");
        }
	}
	
	void Update () {  

        // With several players, the nearest one decides the transparency.
        float alpha = 1;
        foreach (PlayerClass player in LevelClass.Instance.activePlayers) //look through every player
        {
            Vector2 playerPosOnScreen = Camera.main.WorldToViewportPoint(player.centerOfWeight); //convert playerposition to screen position
            // transform.position is treated as a screen position here, so this suits screen-space
            // UI.
            Vector2 objectPosOnScreen = Camera.main.ScreenToViewportPoint(transform.position);

            if((playerPosOnScreen - objectPosOnScreen).sqrMagnitude < _distanceTreshold*_distanceTreshold) //if player is near object
            {
                // Distance is in viewport units divided by the threshold, giving 0 next to the
                // player and 1 at the threshold. For example, a threshold of 0.2 at distance 0.1
                // gives 0.5, which is then clamped up to _minimumOpacity.
                float distance = (playerPosOnScreen - objectPosOnScreen).magnitude/_distanceTreshold;

                if (debug)
                {
                    print(distance);
                }

                alpha = Mathf.Min(alpha, Mathf.Max(_minimumOpacity, distance)); //adjust a transparency to the given distance
            }
        }
        updateTransparency(alpha); //fully opaque again when no player is near
	}

    /// <summary>
    /// changes the alpha value of the images of this object 
    /// </summary>
    /// <param name="newValue_">the alpha value (transparency)</param>
    private void updateTransparency(float newValue_)
    {
        if (debug)
        {
            print("new transparency value is: " + newValue_);
        }

        // Children are fetched again on every call and not taken from _allImages, so images added
        // after Start are also faded.
        Image[] images = GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, newValue_);
        }

        Text[] texts = GetComponentsInChildren<Text>();
        foreach (Text text in texts)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, newValue_);
        }
    }
}
