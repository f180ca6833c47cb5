/*
 * Shows the levels in LevelPoolClass as a grid of preview tiles that scrolls by whole rows. The
 * player moves a highlight over the grid and can load, delete or jump to a random level. Enter
 * stores the input sources and calls set, which builds one row container per _columnsCount levels
 * under _rowParent and shows only _rowCount rows, starting at _topRow. Each Update reads input,
 * then deselects the old tile, clamps and scrolls through checkOutOfBounds, and highlights the new
 * one. Confirm or cancel calls Exit, which notifies exit listeners, drops the inputs and destroys
 * the rows; a confirmed delete rebuilds the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MyUI;
using MyInput;

public class LoadLevelClass : MonoBehaviour, Enterable
{
    [SerializeField] private GameObject _previewPrefab;
    /// <summary>
    /// Levels per row, and also the stride that maps cell (x, y) to index y * _columnsCount + x in
    /// _loadedLevels.
    /// </summary>
    [SerializeField] private int _columnsCount;
    /// <summary>
    /// Number of rows visible at once; each row band is 1/_rowCount of the parent's height.
    /// </summary>
    [SerializeField] private int _rowCount;
    [SerializeField] private Transform _rowParent;
    [SerializeField] private Button _deleteLevelButton = Button.Y;
    [SerializeField] private Button _randomLevelButton = Button.X;

    [SerializeField] private DialogClass _deleteWarningPrompt;

    [SerializeField] private UnityEngine.UI.Image _deleteLevelPrompt;
    [SerializeField] private Color _DLPDisabledColor;

    [SerializeField] private UnityEngine.UI.Image _largePreview;
    [SerializeField] private TextClass _levelInfo;

    [SerializeField] private InputClass[] _inputInstances;

    /// <summary>
    /// Enter sets this to false; Update then skips one frame before it reads input, and sets it
    /// back to true.
    /// </summary>
    private bool _shouldUpdate = false;

    /// <summary>
    /// One array of tiles per row; the parent transform of a row's tiles is the row container that
    /// scrolling moves and deletePreviews destroys. It is null between Exit and the next Enter.
    /// </summary>
    private List<LoadLevelPreviewClass[]> _rows;
    private LevelClass[] _loadedLevels;

    /// <summary>
    /// Index of the first visible row.
    /// </summary>
    private int _topRow;

    /// <summary>
    /// The selected column and row together address _rows[y][x].
    /// </summary>
    private int _currentlySelectedX;
    private int _currentlySelectedY;

    /// <summary>
    /// Exit invokes this with this instance, for the listeners added through registerForExit.
    /// </summary>
    private EnterableMessage _exitMessage = new EnterableMessage();


    [SerializeField] private LoadLevelEvent _onLoad = new LoadLevelEvent();

    private LevelClass getChosenLevel()
    {
        // Example: with 4 columns, cell (x=1, y=2) reads index 2*4+1 = 9.
        return _loadedLevels[_currentlySelectedY * _columnsCount + _currentlySelectedX];
    }

    /// <summary>
    /// Resets the selection and scroll to the top-left cell and builds new rows; it does not
    /// destroy existing rows, so deletePreviews or Exit has to run first.
    /// </summary>
    private void set()
    {
        _topRow = 0;
        _currentlySelectedX = 0;
        _currentlySelectedY = 0;

        //set the level preferences:
        int count = LevelPoolClass.Instance.loadedLevelCount;
        _loadedLevels = new LevelClass[count];
        for (int i = 0; i < count; i++)
        {
            _loadedLevels[i] = LevelPoolClass.Instance.getLevelAt(i);
            // A null entry is only logged and stays in the array, so array indices still match
            // pool indices.
            if (_loadedLevels[i] == null)
            {
                Debug.LogError("arg null in loaded levels in levelpoolclass at "+i);
            }
        }
        //Build rows:

        int rowsToPut = Mathf.CeilToInt((float)count / (float)_columnsCount);
        // The number of rows is count / _columnsCount rounded up; for example, 10 levels with 4
        // columns give 3 rows.
        _rows = new List<LoadLevelPreviewClass[]>(rowsToPut);
        for (int i = 0; i < rowsToPut; i++)
        {
            //create container:
            GameObject rowObject = new GameObject("row" + (i + 1));
            RectTransform rowRT = rowObject.AddComponent<RectTransform>();
            // The last row may be short: with 10 levels and 4 columns, row 2 gets min(4, 10 - 8) =
            // 2 tiles.
            int columnsInRow = Mathf.Min(_columnsCount, count - i * _columnsCount);
            LoadLevelPreviewClass[] rowContent = new LoadLevelPreviewClass[columnsInRow];
            //parent it:
            rowRT.SetParent(_rowParent);
            // Row i fills the band from 1-(i+1)/_rowCount to 1-i/_rowCount of the parent height,
            // counted from the top. With _rowCount 3, row 0 spans 0.667..1 and row 3 spans
            // -0.333..0, below the visible area.
            rowRT.anchorMin = new Vector2(0, 1 - (float)(i + 1) / (float)_rowCount);
            rowRT.anchorMax = new Vector2(1, 1 - (float)(i) / (float)_rowCount);
            // Zero offsets make the rect match its anchors exactly.
            rowRT.offsetMax = Vector2.zero;
            rowRT.offsetMin = Vector2.zero;
            //start populating it:
            for (int j = 0; j < columnsInRow; j++)
            {
                int index = j + i * _columnsCount;
                // columnsInRow already keeps index below count, so this branch only logs.
                if (index >= count)
                {
                    Debug.LogError("should not be possible");
                    break;
                }
                GameObject previewObject = Instantiate(_previewPrefab);
                previewObject.name = "level preview" + (i + 1) + ", " + (j + 1);
                // The prefab needs a RectTransform and a LoadLevelPreviewClass; otherwise
                // GetComponent returns null and the following calls throw.
                RectTransform previewRT = previewObject.GetComponent<RectTransform>();
                previewRT.SetParent(rowRT);
                // Column j takes the slice j/_columnsCount..(j+1)/_columnsCount, so the tiles of a
                // short last row line up under the full rows instead of stretching.
                previewRT.anchorMin = new Vector2((float)j / (float)_columnsCount, 0);
                previewRT.anchorMax = new Vector2((float)(j + 1) / (float)_columnsCount, 1);
                previewRT.offsetMax = Vector2.zero;
                previewRT.offsetMin = Vector2.zero;

                LoadLevelPreviewClass llpc = previewObject.GetComponent<LoadLevelPreviewClass>();
                llpc.setPreview(_loadedLevels[index]);
                rowContent[j] = llpc;
            }
            _rows.Add(rowContent);
        }

        //reset the preview:
        for (int i = 0; i < _rows.Count; i++)
        {
            // Every tile starts deselected; Update highlights the current cell after its first
            // input pass.
            for (int j = 0; j < _rows[i].Length; j++)
            {
                resetPreview(j, i);
            }
        }
        updateActiveRows();


    }
    /// <summary>
    /// Shows rows _topRow to _topRow+_rowCount-1 and hides the rest. Each row container is reached
    /// as the parent of its first tile, so every row needs at least one tile.
    /// </summary>
    private void updateActiveRows()
    {
        for (int i = 0; i < _topRow; i++)
        {
            if (i >= _rows.Count)
                break;
            _rows[i][0].transform.parent.gameObject.SetActive(false);
        }
        for (int i = _topRow; i < _topRow + _rowCount; i++)
        {
            if (i >= _rows.Count)
                break;
            _rows[i][0].transform.parent.gameObject.SetActive(true);
        }
        for (int i = _topRow + _rowCount; i < _rows.Count; i++)
        {
            if (i >= _rows.Count)
                break;
            _rows[i][0].transform.parent.gameObject.SetActive(false);
        }
    }
    private void Update()
    {
        // This is the frame skipped after Enter.
        if (!_shouldUpdate)
        {
            _shouldUpdate = true;
            return;
        }
        if (_inputInstances != null)
        {
            // The old cell is kept so that it can be deselected, and compared with the new one,
            // after all input sources are read.
            int x = _currentlySelectedX;
            int y = _currentlySelectedY;
            for (int i = 0; _inputInstances != null && i < _inputInstances.Length; i++)
            {
                // Per input source, only the first matching command is handled each frame, but
                // several sources can each move the selection in the same frame.
                if (_inputInstances[i].WasButtonPressed(Action.MOVE_LEFT))
                {
                    _currentlySelectedX--;
                }
                else if (_inputInstances[i].WasButtonPressed(Action.MOVE_RIGHT))
                {
                    _currentlySelectedX++;
                }
                else if (_inputInstances[i].WasButtonPressed(Action.MOVE_DOWN))
                {
                    _currentlySelectedY++;
                }
                else if (_inputInstances[i].WasButtonPressed(Action.MOVE_UP))
                {
                    _currentlySelectedY--;
                }
                else if (_inputInstances[i].WasButtonPressed(Button.DPAD_DOWN))
                {
                    // Page down: if the selection is on the top visible row, it moves down one row
                    // so that it stays visible after the scroll.
                    if (_currentlySelectedY == _topRow && _currentlySelectedY < _rows.Count - 1)
                    {
                        _currentlySelectedY++;
                    }
                    moveRowsUpBy(1);
                }
                else if (_inputInstances[i].WasButtonPressed(Button.DPAD_UP))
                {
                    // Page up: if the selection is on the bottom visible row and lies below the
                    // first _rowCount rows, it moves up one row so that the scroll keeps it
                    // visible.
                    if (_currentlySelectedY == _topRow + _rowCount - 1 && _currentlySelectedY > _rowCount - 1)
                    {
                        _currentlySelectedY--;
                    }
                    moveRowsDownBy(1);
                }

                else if (_inputInstances[i].WasButtonPressed(Action.CONFIRM))
                {
                    // Exit runs first, so listeners hear of the exit before _onLoad.
                    // getChosenLevel still works afterwards because Exit does not clear
                    // _loadedLevels.
                    Exit();
                    AudioManager.instance.playSound(UISoundPlayer.submitSound);
                    _onLoad.Invoke(getChosenLevel());
                    // Returning here keeps the rest of Update away from _rows, which Exit has set
                    // to null.
                    return;
                }
                else if (_inputInstances[i].WasButtonPressed(_deleteLevelButton))
                {
                    // deleteLevel may disable this component while the warning dialog is open.
                    deleteLevel();
                }
                else if (_inputInstances[i].WasButtonPressed(Action.CANCEL))
                {
                    AudioManager.instance.playSound(UISoundPlayer.backSound);
                    _currentlySelectedX = 0;
                    _currentlySelectedY = 0;
                    Exit();
                    return;
                }
                else if (_inputInstances[i].WasButtonPressed(_randomLevelButton))
                {
                    navigateToRandom();
                }
            }
            // The old cell is deselected before clamping because x and y were valid then. The
            // sound plays only if the clamped cell differs from the old one.
            resetPreview(x, y);
            checkOutOfBounds();
            if (x != _currentlySelectedX || y != _currentlySelectedY)
            {
                AudioManager.instance.playSound(UISoundPlayer.navigationSound);
            }

            highlightPreview(_currentlySelectedX, _currentlySelectedY);
        }
    }

    /// <summary>
    /// Picks a random level index other than the current one, as long as there are at least two
    /// levels. Example: with 4 columns, index 9 becomes row 2, column 1.
    /// </summary>
    private void navigateToRandom()
    {
        int total = _loadedLevels.Length;
        int chosen = -1;
        do
        {
            // The integer overload of Random.Range excludes its upper bound, so chosen is in
            // 0..total-1.
            chosen = Random.Range(0, total);
        } while (chosen == _currentlySelectedY * _columnsCount + _currentlySelectedX && total > 1);

        int x = _currentlySelectedX;
        int y = _currentlySelectedY;

        _currentlySelectedY = chosen / _columnsCount;
        _currentlySelectedX = chosen % _columnsCount;

        resetPreview(x, y);
        // checkOutOfBounds scrolls the grid so that the chosen row is visible.
        checkOutOfBounds();
        highlightPreview(_currentlySelectedX, _currentlySelectedY);
    }

    /// <summary>
    /// Scrolls the content up by shifting every row's anchors up by indexCount_/_rowCount; with
    /// _rowCount 4, one step adds 0.25. It returns early once _topRow is the last row. A count of 0
    /// shifts nothing.
    /// </summary>
    private void moveRowsUpBy(int indexCount_)
    {
        if (_topRow == _rows.Count - 1)
            return;
        _topRow += indexCount_;
        float productionYPercentage = (float)indexCount_ / (float)_rowCount;

        //move the rows up:
        for (int i = 0; i < _rows.Count; i++)
        {
            RectTransform rt = _rows[i][0].transform.parent as RectTransform;
            rt.anchorMin += Vector2.up * productionYPercentage;
            rt.anchorMax += Vector2.up * productionYPercentage;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }

        updateActiveRows();
    }
    /// <summary>
    /// The mirror of moveRowsUpBy; it returns early when _topRow is 0.
    /// </summary>
    private void moveRowsDownBy(int indexCount_)
    {
        if (_topRow == 0)
            return;
        _topRow -= indexCount_;
        float productionYPercentage = (float)indexCount_ / (float)_rowCount;

        //move the rows down:
        for (int i = 0; i < _rows.Count; i++)
        {
            RectTransform rt = _rows[i][0].transform.parent as RectTransform;
            rt.anchorMax += Vector2.down * productionYPercentage;
            rt.anchorMin += Vector2.down * productionYPercentage;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }

        updateActiveRows();
    }

    public void Enter(InputClass[] inputInstances_)
    {
        _inputInstances = inputInstances_;
        _shouldUpdate = false;
        set();
    }

    public void Exit()
    {
        _exitMessage.Invoke(this);
        _inputInstances = null;
        deletePreviews();
    }

    /// <summary>
    /// Destroys each row container, together with its tiles, and sets _rows to null. A second call
    /// returns at once.
    /// </summary>
    public void deletePreviews()
    {
        if (_rows == null)
            return;

        for (int i = 0; i < _rows.Count; i++)
        {
            GameObject.Destroy(_rows[i][0].transform.parent.gameObject);
        }
        _rows = null;
    }



    public void registerForExit(UnityEngine.Events.UnityAction<Enterable> a_)
    {
        _exitMessage.AddListener(a_);
    }

    public void unRegisterForExit(UnityEngine.Events.UnityAction<Enterable> a_)
    {
        _exitMessage.RemoveListener(a_);
    }

    /// <summary>
    /// Selects the tile and fills the large screenshot and the info text. It tints the delete
    /// prompt white for custom levels and _DLPDisabledColor for the others.
    /// </summary>
    public void highlightPreview(int x_, int y_)
    {
        LoadLevelPreviewClass llpc = _rows[y_][x_];
        if (llpc == null)
            return;
        llpc.Select();
        LevelClass lvl = _loadedLevels[y_ * _columnsCount + x_];

        if (_largePreview != null)
        {
            _largePreview.sprite = lvl.levelScreenShot;
        }
        if (_levelInfo != null)
        {
            string info = lvl.LevelInfo;
            // The verbatim @"\n" matches a literal backslash followed by n in the text and turns
            // each such pair into a real line break.
            info = info.Replace(@"\n", System.Environment.NewLine);
            _levelInfo.textValue = info;
        }

        if (_deleteLevelPrompt != null)
        {
            _deleteLevelPrompt.color = lvl.isCustom ? Color.white : _DLPDisabledColor;
        }
    }
    public void resetPreview(int x_, int y_)
    {
        _rows[y_][x_].DeSelect();
    }

    /// <summary>
    /// Clamps the row, scrolls it into view, then wraps the column. Example: with row 5, _topRow 1
    /// and _rowCount 3, the grid moves up by 5-(1+3-1) = 2. Moving down from column 3 onto a row of
    /// 2 tiles gives (3+2)%2 = 1.
    /// </summary>
    private void checkOutOfBounds()
    {
        _currentlySelectedY = Mathf.Clamp(_currentlySelectedY, 0, _rows.Count - 1);
        moveRowsDownBy(Mathf.Max(0, _topRow - _currentlySelectedY));
        moveRowsUpBy(Mathf.Max(0, _currentlySelectedY - (_topRow + _rowCount - 1)));
        _currentlySelectedX = (_currentlySelectedX + _rows[_currentlySelectedY].Length) % _rows[_currentlySelectedY].Length;
    }

    /// <summary>
    /// A custom level opens the dialog, which gets the same input sources. This component is
    /// disabled so that Update stops reading input until the dialog calls back.
    /// </summary>
    private void deleteLevel()
    {
        LevelClass lvl = getChosenLevel();
        if (lvl.isCustom == false)
        {
            OnTryDeleteStandardLevel();
        }
        else
        {
            _deleteWarningPrompt.set(OnDeleteWarningReturn,"Are you sure you want to delete level "+lvl.name+"?", "yes, let it burn!", "no, why would I do that?");
            _deleteWarningPrompt.Enter(_inputInstances);
            this.enabled = false;
        }
    }

    /// <summary>
    /// Re-enables input. On "yes", it removes the selected level from the pool and rebuilds the
    /// grid, which resets the selection to the top-left cell.
    /// </summary>
    private void OnDeleteWarningReturn(bool doDelete_)
    {
        this.enabled = true;
        if (doDelete_)
        {
            // The selection cannot change while the component is disabled, so this is the cell the
            // dialog was opened for.
            LevelPoolClass.Instance.deleteLevelAt(_currentlySelectedY * _columnsCount + _currentlySelectedX, false);

            deletePreviews();
            set();
        }
        
    }

    private void OnTryDeleteStandardLevel()
    {

    }
}
