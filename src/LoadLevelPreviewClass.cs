/*
 * One tile of the level grid. setPreview shows a level's screenshot and name. Select swaps in the
 * highlighted border, selects the caption and scales the tile to 1.25; DeSelect restores the
 * normal border, caption state and scale.
 */
using UnityEngine;
using UnityEngine.UI;
using MyUI;

public class LoadLevelPreviewClass : MonoBehaviour
{
    [SerializeField] private Image _border;
    [SerializeField] private Image _preview;
    [SerializeField] private TextClass _previewText;
    [SerializeField] private Sprite _selectedBorder;
    [SerializeField] private Sprite _normalBorder;

    public void setPreview(LevelClass lvl_)
    {
        _preview.sprite = lvl_.levelScreenShot;
        _previewText.textValue = lvl_.name;
    }

    public void Select()
    {
        _border.sprite = _selectedBorder;
        _previewText.Select();
        transform.localScale = new Vector3(1.25f,1.25f);
    }
    public void DeSelect()
    {
        _border.sprite = _normalBorder;
        _previewText.DeSelect();
        transform.localScale = new Vector3(1f, 1f);
    }
}
