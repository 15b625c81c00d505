using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the opponent's side: its units, one action a turn, and the hand-back to the player.
/// </summary>
public class CPUController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _unitPrefabs;

    private GameObject _kingUnit;
    private List<GameObject> _cpuUnitList = new List<GameObject>();
    public List<GameObject> _DeathUnit = new List<GameObject>();
    public int[] _cpuUnitTypes = new int[5];
    public int _kingNumber;

    private TileMapCreater _mapCreaterScript;
    private CursorCreater _cursorCreater;
    private GameSceneDirector _sceneDirector;

    void Awake()
    {
        _mapCreaterScript = GetComponent<TileMapCreater>();
        _cursorCreater = GetComponent<CursorCreater>();
        _sceneDirector = GetComponent<GameSceneDirector>();
    }

    public GameObject CPUKingUnit()
    {
        return _kingUnit;
    }

    public void CreateCPUUnits()
    {
        // The CPU's units face the player's, on the last sorted column (6) of rows 0, 2, 4, 6 and 8.
        foreach (var _typeNumber in _cpuUnitTypes)
        {
            var _unit = Instantiate(_unitPrefabs[_typeNumber - 1],
                _mapCreaterScript.GetTile(_cpuUnitList.Count * 2, 6).transform.position, Quaternion.identity);
            _unit.GetComponent<UnitController>().SetPlayer(2);
            if (_kingNumber == _typeNumber)
            {
                _kingUnit = _unit;
            }
            _cpuUnitList.Add(_unit);
        }
        _kingUnit.GetComponent<BattleController>()._isKing = true;
    }

    public void DeleteRenderTextureOverlap()
    {
        foreach (var _unit in _cpuUnitList)
        {
            _unit.transform.Find("Body").gameObject.layer = 0;
            Destroy(_unit.transform.Find("Camera").gameObject);
        }
    }

    public void DeathUnit(GameObject _deathUnit)
    {
        _cpuUnitList.Remove(_deathUnit);
        Destroy(_deathUnit);
        StartCoroutine(_sceneDirector.ActionFinished(3));
    }

    /// <summary>
    /// Called every frame of the CPU's turn; acts once, when ActionFinished has set _canChengeTurn:
    /// the first unit that can attack does, else the first that can steps toward the player's side.
    /// </summary>
    public void TurnInterval()
    {
        if (!_sceneDirector._canChengeTurn)
        {
            return;
        }
        _sceneDirector._canChengeTurn = false;
        foreach (var _unit in _cpuUnitList)
        {
            if (_cursorCreater.CanAttack(_unit))
            {
                _cursorCreater.ExceptionAttack(_unit);
                return;
            }
        }
        foreach (var _unit in _cpuUnitList)
        {
            var _lowestTile = _unit;
            foreach (var _tile in _cursorCreater.MoveTiles(_unit))
            {
                if (_tile.transform.position.z < _lowestTile.transform.position.z)
                {
                    _lowestTile = _tile;
                }
            }
            if (_lowestTile != _unit)
            {
                _unit.GetComponent<UnitController>().MoveUnit(_lowestTile);
                break;
            }
        }
        StartCoroutine(ResetAction(2));
    }

    public IEnumerator ResetAction(int _seconds)
    {
        yield return new WaitForSeconds(_seconds);
        _sceneDirector._nextStep = false;
        _sceneDirector.AddPlayerTurn(2);
        if (!_sceneDirector.IsEnd())
        {
            StartCoroutine(_sceneDirector.PlayerTurnDuration());
        }
    }
}
