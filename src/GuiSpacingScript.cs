/*
 * Spaces the players' in-game GUI panels evenly across the bottom of the screen. Awake collects
 * every InGameGuiController child, including inactive ones. Start hooks the level's player
 * hot-join event, waiting for the level instance to appear if there is none yet. On each join, the
 * claimed panels plus the first unclaimed one are laid out again.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiSpacingScript : MonoBehaviour
{
    private InGameGuiController[] _allGUIs;
    void Awake()
    {
        _allGUIs = GetComponentsInChildren<InGameGuiController>(true);
    }

    // Use this for initialization
    void Start()
    {
        if (LevelClass.Instance != null)
        {
            addHotJoinListener();
        }
        else
        {
            LevelClass.addLevelInstanceUpdateListener(addHotJoinListener);
        }
    }
    void addHotJoinListener()
    {
        // Unsubscribes itself first, so the hot-join hook is added only once even if the level
        // instance updates again.
        LevelClass.removeLevelInstanceUpdateListener(addHotJoinListener);
        LevelClass.Instance.addPlayerHotJoinListener(OnPlayerJoin);
    }
    void OnPlayerJoin(PlayerClass player_)
    {
        positionGuis();
    }
    /// <summary>
    /// Keeps child order: every claimed panel, plus only the first unclaimed panel as the slot for
    /// the next joiner.
    /// </summary>
    InGameGuiController[] getGuisToPosition()
    {
        List<InGameGuiController> result = new List<InGameGuiController>();
        bool emptyAdded = false;
        for (int i = 0; i < _allGUIs.Length; i++)
        {
            if (_allGUIs[i].isClaimed)
            {
                result.Add(_allGUIs[i]);
            }
            else if (!emptyAdded)
            {
                result.Add(_allGUIs[i]);
                emptyAdded = true;
            }
        }
        return result.ToArray();
    }
    public void positionGuis()
    {
        InGameGuiController[] guis = getGuisToPosition();
        // With 4 panels and 2 claimed, 3 are placed: width 0.25, spacing 0.25, centres 0.25, 0.5
        // and 0.75, so the first spans 0.125 to 0.375. Panels left out keep their previous
        // anchors.
        Vector2 panelSize = new Vector2(1.0f / _allGUIs.Length, 0.15f);
        float halfWidth = panelSize.x * 0.5f;
        float spacing = (1.0f / (guis.Length + 1));
        for (int i = 0; i < guis.Length; i++)
        {
            RectTransform rect = guis[i].GetComponent<RectTransform>();
            float thisPos = spacing * (i + 1);
            rect.anchorMin = new Vector2(thisPos - halfWidth, 0.0f);
            rect.anchorMax = new Vector2(thisPos + halfWidth, panelSize.y);
        }
    }

}
