using UnityEngine;

/// <summary>
/// Marks where a dead player drops back in. The waiting player steers it with the movement stick,
/// and it stays inside the camera's view. PlayerClass.Spawn reads its position and destroys it.
/// </summary>
public class SpawnArrowController : MonoBehaviour {
    [SerializeField]
    private float _speed = 10;
    /// <summary>
    /// Part of the view kept free on every side, in viewport units.
    /// </summary>
    [SerializeField]
    private float _viewportPadding = 0.05f;

    private PlayerClass _player;

    public void set(PlayerClass player_) {
        _player = player_;
    }

    // Update is called once per frame
    void Update() {
        if (_player == null) {
            return;
        }
        // The player object is inactive while waiting, but its input instance is still polled.
        Vector3 move = _player.InputInstance.movementVector;
        transform.position += move * _speed * Time.deltaTime;

        // Clamped on the z = 0 plane where the level lies, the same plane LevelClass creates the
        // arrow on.
        Camera cam = Camera.main;
        Vector3 viewPos = cam.WorldToViewportPoint(transform.position);
        viewPos.x = Mathf.Clamp(viewPos.x, _viewportPadding, 1 - _viewportPadding);
        viewPos.y = Mathf.Clamp(viewPos.y, _viewportPadding, 1 - _viewportPadding);
        viewPos.z = -cam.transform.position.z;
        transform.position = cam.ViewportToWorldPoint(viewPos);
    }
}
