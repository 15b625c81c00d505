using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds the tiles around a unit on the sorted board (the free ones it may move to, and the enemy
/// it can reach), puts the cursors on them and carries out the attack.
/// </summary>
public class CursorCreater : MonoBehaviour
{
    [SerializeField]
    private GameObject _cursorPrefab;
    [SerializeField]
    private float _cursorHeight = 0.2f;

    private List<GameObject> _cursorList = new List<GameObject>();
    private TileMapCreater _mapCreaterScript;
    private TileGetter _tileGetter;
    private GameSceneDirector _sceneDirector;
    private CPUController _cpuController;

    void Awake()
    {
        _mapCreaterScript = GetComponent<TileMapCreater>();
        _tileGetter = GetComponent<TileGetter>();
        _sceneDirector = GetComponent<GameSceneDirector>();
        _cpuController = GetComponent<CPUController>();
    }

    public void CursorCheck(GameObject _unit)
    {
        DestroyCursor();
        if (_sceneDirector.GetGameMode() == 1)
        {
            foreach (var _tile in MoveTiles(_unit))
            {
                CreateCursor(_tile);
            }
        }
        else if (_sceneDirector.GetGameMode() == 2)
        {
            CreateCursor(TargetTile(_unit));
        }
    }

    private void CreateCursor(GameObject _tile)
    {
        _cursorList.Add(Instantiate(_cursorPrefab, _tile.transform.position + Vector3.up * _cursorHeight, Quaternion.identity));
    }

    public void DestroyCursor()
    {
        foreach (var _cursor in _cursorList)
        {
            Destroy(_cursor);
        }
        _cursorList.Clear();
    }

    public bool CanAttack(GameObject _unit)
    {
        return TargetTile(_unit) != null;
    }

    public void ExceptionAttack(GameObject _unit)
    {
        var _target = TargetTile(_unit).GetComponent<HexTileController>().Unit();
        var _targetBattle = _target.GetComponent<BattleController>();
        var _isPlayer = _unit.GetComponent<UnitController>().GetPlayer() == 1;
        _targetBattle.Damage(_unit.GetComponent<BattleController>().Attack());
        // A fallen unit is counted on its own side, whose DeathUnit then ends the attacker's action;
        // a fallen king stays on the board and IsEnd ends the match.
        if (_targetBattle.HP() <= 0 && !_targetBattle._isKing)
        {
            if (_isPlayer)
            {
                _cpuController._DeathUnit.Add(_target);
                _cpuController.DeathUnit(_target);
            }
            else
            {
                _sceneDirector._DeathUnit.Add(_target);
                _sceneDirector.DeathUnit(_target);
            }
        }
        else if (_isPlayer)
        {
            StartCoroutine(_sceneDirector.ActionFinished(1.5f));
        }
        else
        {
            StartCoroutine(_cpuController.ResetAction(2));
        }
    }

    public List<GameObject> MoveTiles(GameObject _unit)
    {
        var _moveTiles = new List<GameObject>();
        foreach (var _tile in AroundTiles(_unit, 1))
        {
            if (_tile.GetComponent<HexTileController>().Unit() == null)
            {
                _moveTiles.Add(_tile);
            }
        }
        return _moveTiles;
    }

    private GameObject TargetTile(GameObject _unit)
    {
        var _player = _unit.GetComponent<UnitController>().GetPlayer();
        foreach (var _tile in AroundTiles(_unit, _unit.GetComponent<BattleController>().Reach()))
        {
            var _other = _tile.GetComponent<HexTileController>().Unit();
            if (_other != null && _other.GetComponent<UnitController>().GetPlayer() != _player)
            {
                return _tile;
            }
        }
        return null;
    }

    /// <summary>
    /// The tiles within reach, in TileGetter's order: the six neighbours; with reach 2 also the six
    /// two steps away; with reach 3 also the two three steps straight up and down.
    /// </summary>
    private List<GameObject> AroundTiles(GameObject _unit, int _reach)
    {
        var _tiles = new List<GameObject>();
        if (!ArrangeUnit(_unit))
        {
            return _tiles;
        }
        var _indexes = new List<Vector2Int>
        {
            _tileGetter.UpperTileIndex(), _tileGetter.LowerTileIndex(),
            _tileGetter.UpperLeftTileIndex(), _tileGetter.LowerLeftTileIndex(),
            _tileGetter.UpperRightTileIndex(), _tileGetter.LowerRightTileIndex()
        };
        if (_reach >= 2)
        {
            _indexes.AddRange(new[] {
                _tileGetter.TwoUpperTileIndex(), _tileGetter.TwoLowerTileIndex(),
                _tileGetter.TwoUpperLeftTileIndex(), _tileGetter.TwoLowerLeftTileIndex(),
                _tileGetter.TwoUpperRightTileIndex(), _tileGetter.TwoLowerRightTileIndex() });
        }
        if (_reach >= 3)
        {
            _indexes.Add(_tileGetter.ThreeUpperTileIndex());
            _indexes.Add(_tileGetter.ThreeLowerTileIndex());
        }
        foreach (var _index in _indexes)
        {
            // TileGetter does not range-check, and _rabbish slots are no tiles.
            if (_index.x >= 0 && _index.x < _mapCreaterScript.GetLength0() && _index.y >= 0 && _index.y < _mapCreaterScript.GetLength1())
            {
                var _tile = _mapCreaterScript.GetTile(_index.x, _index.y);
                if (_tile != _mapCreaterScript._rabbish)
                {
                    _tiles.Add(_tile);
                }
            }
        }
        return _tiles;
    }

    /// <summary>
    /// Hands TileGetter the sorted index of the tile that the unit stands on.
    /// </summary>
    private bool ArrangeUnit(GameObject _unit)
    {
        var _location = _unit.GetComponent<UnitController>().CurrentLocation();
        if (_location == null)
        {
            return false;
        }
        for (int x = 0; x < _mapCreaterScript.GetLength0(); x++)
        {
            for (int z = 0; z < _mapCreaterScript.GetLength1(); z++)
            {
                if (_mapCreaterScript.GetTile(x, z) == _location)
                {
                    _tileGetter.Arrangements(x, z);
                    return true;
                }
            }
        }
        return false;
    }
}
