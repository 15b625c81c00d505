/*
 * Runs the player's side of a turn-based hex battle and decides when it ends. Awake builds the
 * tile map and caches sibling components and sounds. Start spawns the player's five units, asks
 * CPUController for its units and starts the player-turn banner, which sets _nextStep when it
 * finishes. Each LateUpdate checks IsEnd. While play continues and _nextStep is true,
 * GameProgression lets mouse clicks select and move units on the player's turn, or calls
 * CPUController.TurnInterval otherwise. The UI button handlers change _mode and the shared
 * selection fields that RayAction reads. A finished move runs ActionFinished, which passes the
 * turn to the CPU. When the game ends, EndSceneLoad loads WinScene or LoseScene, and
 * GameSceneLoaded hands the outcome and unit types to that scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameSceneDirector : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _unitPrefabs;

    /// <summary>
    /// The player's unit whose type number equals _kingNumber; IsEnd treats its HP reaching 0 or
    /// below as a loss.
    /// </summary>
    private GameObject _kingUnit;
    private bool _isWin;
    private bool _isEndSceneLoading;
    private List<GameObject> _myUnitList = new List<GameObject>();
    /// <summary>
    /// IsEnd ends the game as a loss once this list holds three or more entries; the CPU side's
    /// _DeathUnit list is checked the same way for a win.
    /// </summary>
    public List<GameObject> _DeathUnit = new List<GameObject>();
    /// <summary>
    /// The player may act while _playerTurn is greater than _opponentTurn. Start sets 1 against 0,
    /// and each finished move adds 2 to _opponentTurn, giving 1 against 2, so control stays with
    /// the CPU until AddPlayerTurn raises _playerTurn past 2.
    /// </summary>
    private int _playerTurn;
    private int _opponentTurn;
    public bool _canChengeTurn;
    /// <summary>
    /// While true, further clicks skip unit selection in RayAction and go on to the MOVE check.
    /// </summary>
    private bool _isSelected;
    private bool _canRayAction;
    public bool _nextStep;

    [SerializeField]
    private UIController _UIController;

    private GameObject _selectedUnit;
    private GameObject _clickedObject;
    private List<GameObject> _attackTargetTile = new List<GameObject>();

    private MODE _mode;
    public enum MODE
    {
        NONE,
        MOVE,
        ATTACK
    }

    private TileMapCreater _mapCreaterScript;
    private CursorCreater _cursorCreater;
    private CPUController _cpuController;

    [SerializeField]
    private GameObject _infoSoundObject;
    public AudioSource _infoSound;

    [SerializeField]
    private GameObject _actionButtonSoundObject;
    public AudioSource _actionButtonSound;

    [SerializeField]
    private GameObject _cancelSoundObject;
    public AudioSource _cancelSound;

    /// <summary>
    /// Five 1-based unit type numbers matching UnitController.TYPE; CreateUnit uses each value
    /// minus one as the prefab index, so type 3 spawns _unitPrefabs[2].
    /// </summary>
    public int[] _myUnitTypes = new int[5];
    /// <summary>
    /// Copy of _myUnitTypes taken in Start and handed to the result scene by GameSceneLoaded.
    /// </summary>
    private int[] _sendUniTypeNumberToResult = new int[5];
    public int _kingNumber;

    [SerializeField]
    private GameObject _finishIcon;
    [SerializeField]
    private GameObject _finishMessage;
    [SerializeField]
    private GameObject _finishYesButton;
    [SerializeField]
    private GameObject _finishNoButton;

    public void AddPlayerTurn(int _addTurn)
    {
        _playerTurn += _addTurn;
    }
    public int GetPlayerTurn()
    {
        return _playerTurn;
    }
    public int GetOpponentTurn()
    {
        return _opponentTurn;
    }
    /// <summary>
    /// Encodes the mode as NONE 0, MOVE 1 and ATTACK 2.
    /// </summary>
    public int GetGameMode()
    {
        if(_mode == MODE.MOVE)
        {
            return 1;
        }
        else if(_mode == MODE.ATTACK)
        {
            return 2;
        }
        return 0;
    }

    void Awake()
    {
       _mapCreaterScript = GetComponent<TileMapCreater>();
       _cursorCreater = GetComponent<CursorCreater>();
       _cpuController = GetComponent<CPUController>();
        // The map is built in Awake so it exists before CreateUnit calls GetTile in Start;
        // ArraySoart reads the array that CreateHexTileMap fills, so these two calls must stay in
        // this order.
        _mapCreaterScript.CreateHexTileMap();
        _mapCreaterScript.ArraySoart();
        _infoSound = _infoSoundObject.GetComponent<AudioSource>();
        _actionButtonSound = _actionButtonSoundObject.GetComponent<AudioSource>();
        _cancelSound = _cancelSoundObject.GetComponent<AudioSource>();
    }

    void Start()
    {
        for(int i = 0; i < _myUnitTypes.Length; i++)
        {
            _sendUniTypeNumberToResult[i] = _myUnitTypes[i];
        }
        _mode = MODE.NONE;
        // _nextStep stays false until PlayerTurnDuration finishes, so no input is handled for the
        // first 3.5 seconds of play.
        CreateUnit();
        _cpuController.CreateCPUUnits();
        _playerTurn = 1;
        StartCoroutine(PlayerTurnDuration());
        _cpuController.DeleteRenderTextureOverlap();
    }

    void LateUpdate()
    {
        // IsEnd runs every frame; _isEndSceneLoading makes sure EndSceneLoad is started only once
        // after the game ends.
        if (!IsEnd())
        {
            if (_nextStep)
            {
                GameProgression();
            }
        }
        else if (!_isEndSceneLoading)
        {
            _isEndSceneLoading = true;
            StartCoroutine(EndSceneLoad());
        }
    }

    public bool IsEnd()
    {
        // The game ends when either king's HP is 0 or less, or when either side has three or more
        // entries in its _DeathUnit list. The player's loss conditions are tested first, so if
        // both sides meet an end condition in the same frame, _isWin is false.
        if (_kingUnit.GetComponent<BattleController>().HP() <= 0 || _cpuController.CPUKingUnit().GetComponent<BattleController>().HP() <= 0 ||
            _DeathUnit.Count >= 3 || _cpuController._DeathUnit.Count >= 3)
        {
            if(_kingUnit.GetComponent<BattleController>().HP() <= 0 || _DeathUnit.Count >= 3)
            {
                _isWin = false;
            }else if(_cpuController.CPUKingUnit().GetComponent<BattleController>().HP() <= 0 || _cpuController._DeathUnit.Count >= 3)
            {
                _isWin = true;
            }
            return true;
        }
        return false;
    }

    void GameProgression()
    {
        // PlayerAction reassigns _canRayAction on every call, so a false set inside RayAction
        // lasts only until the next frame.
        PlayerAction();

        if (_canRayAction)
        {
            RayAction();
        }
    }

    private void PlayerAction()
    {
        // On the CPU's turn RayAction is skipped, and TurnInterval runs on every frame in which
        // _nextStep stays true.
        if (_playerTurn > _opponentTurn)
        {
            _canRayAction = true;
            return;
        }
        _canRayAction = false;
        _cpuController.TurnInterval();
    }

    public IEnumerator PlayerTurnDuration()
    {
        // Waits 1.5 s, shows the player banner for 2 s, then sets _nextStep so GameProgression
        // runs again.
        yield return new WaitForSeconds(1.5f);
        _UIController.HiddenOpponentTurnImage();
        _UIController.DisplayPlayerTurnImage();
        yield return new WaitForSeconds(2f);
        _UIController.HiddenPlayerTurnImage();
        _nextStep = true;
    }

    private IEnumerator OpponentTurnDuration()
    {
        yield return new WaitForSeconds(1.5f);
        _UIController.HiddenPlayerTurnImage();
        _UIController.DisplayOpponentTurnImage();
        yield return new WaitForSeconds(2f);
        _UIController.HiddenOpponentTurnImage();
        // Because of this extra pause, _nextStep returns to true 5 s after the coroutine starts.
        yield return new WaitForSeconds(1.5f);
        _nextStep = true;
    }

    public void MoveButtonClicked()
    {
        _actionButtonSound.Play();
        _mode = MODE.MOVE;
        _UIController.OnMoveButtonClicked();
        _canRayAction = true;
        // Cursors for the selected unit are created first, then RayAction runs at once on this
        // same frame's input.
        _cursorCreater.CursorCheck(_selectedUnit);
        RayAction();
    }

    public void AttackButtonClicked()
    {
        _actionButtonSound.Play();
        _mode = MODE.ATTACK;
        _UIController.OnAttackButtonClicked();
        // ATTACK changes only the UI and the cursors; RayAction handles clicks for MOVE alone.
        _cursorCreater.CursorCheck(_selectedUnit);
    }

    public void ExceptionButtonClicked()
    {
        _actionButtonSound.Play();
        _cursorCreater.ExceptionAttack(_selectedUnit);
        _UIController.OnExceptionButtonClicked();
    }

    public void CancelButtonClicked()
    {
        _cancelSound.Play();
        // Clears the selection and hides the info panel, but keeps _mode and any cursors.
        _selectedUnit = null;
        _isSelected = false;
        _clickedObject = null;
        _UIController.OnInfoCancelButtonClicked();
        _canRayAction = true;
    }

    public void ActionCancelButtonClicked()
    {
        _cancelSound.Play();
        _selectedUnit = null;
        _isSelected = false;
        _clickedObject = null;
        // Unlike CancelButtonClicked, this also returns to MODE.NONE and removes the cursors.
        _mode = MODE.NONE;
        _UIController.OnClickedActionCancelButton();
        _cursorCreater.DestroyCursor();
        _canRayAction = true;
        RayAction();
    }

    private void CreateUnit()
    {
        for(int i = 0; i < _myUnitTypes.Length; i++)
        {
            // Unit i is placed on sorted tile (i * 2, 0), so the five units take rows 0, 2, 4, 6
            // and 8 at index 0.
            _myUnitList.Add(Instantiate(_unitPrefabs[_myUnitTypes[i] - 1],
                _mapCreaterScript.GetTile(i * 2, 0).transform.position, Quaternion.identity));
            _myUnitList[i].GetComponent<UnitController>().SetPlayer(1);
            // If several units share _kingNumber, the last one becomes the king. At least one must
            // match, because _kingUnit is dereferenced after the loop.
            if (_kingNumber == _myUnitList[i].GetComponent<UnitController>().TypeNumber())
            {
                _kingUnit = _myUnitList[i];
            }
        }
        _kingUnit.GetComponent<BattleController>()._isKing = true;
        DeleteRenderTextureOverlap();
    }

    public void DeleteRenderTextureOverlap()
    {
        // Expects the five units made by CreateUnit to still be in the list. Each unit's Body
        // child moves to layer 0 (Default) and its Camera child is destroyed.
        for (int i = 0; i < 5; i++)
        {
            _myUnitList[i].transform.Find("Body").gameObject.layer = 0;
            Destroy(_myUnitList[i].transform.Find("Camera").gameObject);
        }
    }

    public void DeathUnit(GameObject _deathUnit)
    {
        // The unit must be in _myUnitList; IndexOf returns -1 otherwise, and RemoveAt then throws.
        var _deathUnitIndex = _myUnitList.IndexOf(_deathUnit);
        _myUnitList.RemoveAt(_deathUnitIndex);
        Destroy(_deathUnit);
        StartCoroutine(_cpuController.ResetAction(3));
    }

    private void RayAction()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _clickedObject = null;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                _clickedObject = hit.collider.gameObject;
                // With nothing selected, a hit on a Unit-tagged object selects it and any other
                // hit ends handling; once a unit is selected, clicks fall through to the MOVE
                // check.
                if (!_isSelected)
                {
                    if (_clickedObject.tag == "Unit")
                    {
                        _selectedUnit = _clickedObject;
                        _isSelected = true;
                            // The info panel opens only when no action mode is active.
                            // AppearAttackButton comes after GetCharacter because it reads the
                            // player number that GetCharacter stores.
                            if (_mode == MODE.NONE)
                            {
                            _infoSound.Play();
                            var _hpBarPercent = _selectedUnit.GetComponent<BattleController>().GetHpPerMax();
                            var _attackBarPercent = _selectedUnit.GetComponent<BattleController>().GetAttackPerMax();
                            _UIController.OnClickedCharacter(_hpBarPercent, _attackBarPercent);
                            _UIController.GetCharacter(_selectedUnit);
                            _UIController.AppearAttackButton(CanAttack(_selectedUnit));
                            _canRayAction = false;
                            }
                        return;
                    }
                    return;
                }
            }
            // The hit is only filled in when the ray struck something; after a miss _clickedObject
            // is null and RayActionMove does nothing.
            if (_mode == MODE.MOVE)
            {
                RayActionMove(hit);
            }
        }
    }

    private void RayActionMove(RaycastHit _hit)
    {
        // Only a click on a Cursor-tagged object moves the unit, and it moves to that cursor's
        // position.
        if (_clickedObject != null && _clickedObject.tag == "Cursor")
        {
            _canRayAction = false;
            _selectedUnit.GetComponent<UnitController>().MoveUnit(_hit.collider.gameObject);
            StartCoroutine(ActionFinished(1.5f));
            return;
        }
        return;
    }

    public IEnumerator ActionFinished(float _seconds)
    {
        // Selection, cursors and mode are reset before the wait, and _opponentTurn rises by 2,
        // which hands the following frames to the CPU.
        _selectedUnit = null;
        _clickedObject = null;
        _isSelected = false;
        _cursorCreater.DestroyCursor();
        _UIController.OnClickedActionCancelButton();
        _mode = MODE.NONE;
        _opponentTurn += 2;
        if (!IsEnd())
        {
            StartCoroutine(OpponentTurnDuration());
        }
        yield return new WaitForSeconds(_seconds);
        // With 1.5 s passed in, _nextStep turns false here. OpponentTurnDuration sets it true
        // again 5 s after the move, so GameProgression pauses while the banner shows.
        _nextStep = false;
        _canChengeTurn = true;
    }

    private IEnumerator EndSceneLoad()
    {
        StartCoroutine(_UIController.Finished());
        yield return new WaitForSeconds(2f);
        // The handler is registered before LoadScene so that it runs when the new scene has
        // loaded, and it removes itself after a single call.
        SceneManager.sceneLoaded += GameSceneLoaded;
        if (_isWin)
        {
            SceneManager.LoadScene("WinScene");
        }
        else
        {
            SceneManager.LoadScene("LoseScene");
        }
    }
    private void GameSceneLoaded(Scene next, LoadSceneMode mode)
    {
        EndSceneController _endSceneController = GameObject.FindWithTag("EndSceneController").GetComponent<EndSceneController>();
        _endSceneController._isWin = _isWin;
        for (int i = 0; i < _sendUniTypeNumberToResult.Length; i++)
        {
            // The result scene's _unitTypeNumbers array needs at least as many slots as this copy,
            // which is five.
            _endSceneController._unitTypeNumbers[i] = _sendUniTypeNumberToResult[i];
        }
        SceneManager.sceneLoaded -= GameSceneLoaded;
        return;
    }
    public bool CanAttack(GameObject _selectednit)
    {
        return _cursorCreater.CanAttack(_selectedUnit);
    }
}
