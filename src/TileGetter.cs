/*
 * Computes grid indices of the tiles around a centre set by Arrangements, which must be called
 * first. Each method writes the shared _cursorArea fields and _tilePosition, then returns that
 * Vector2Int by value, so later calls do not change an earlier result. The diagonal neighbours
 * depend on the parity of x: odd x rows sit half a step further along z, which matches
 * TileMapCreater's sorted grid. No bounds are checked, so (0, 0) gives LowerTileIndex (0, -1).
 */
using UnityEngine;

public class TileGetter : MonoBehaviour
{
    private Vector2Int _tilePosition;
    private int _cursorAreaX = 0;
    private int _cursorAreaZ = 0;
    private GameObject _currentTile;
    private int _unitLocationX;
    private int _unitLocationZ;

    /// <summary>
    /// Stores the centre (x, z) that every index method offsets from.
    /// </summary>
    public void Arrangements(int x,int z)
    {
        _unitLocationX = x;
        _unitLocationZ = z;
    }

    public Vector2Int UpperTileIndex()
    {
        _cursorAreaX = _unitLocationX;
        _cursorAreaZ = _unitLocationZ + 1;
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int LowerTileIndex()
    {
        _cursorAreaX = _unitLocationX;
        _cursorAreaZ = _unitLocationZ - 1;
        SetTilePosition();
        return _tilePosition;
    }

    /// <summary>
    /// From even x the upper-left tile shares z, and from odd x it is one z higher: from (2, 3) it
    /// is (1, 3), and from (3, 3) it is (2, 4).
    /// </summary>
    public Vector2Int UpperLeftTileIndex()
    {
        if (_unitLocationX % 2 == 0)
        {
            _cursorAreaX = _unitLocationX - 1;
            _cursorAreaZ = _unitLocationZ;
            SetTilePosition();
            return _tilePosition;
        }
        else
        {
            _cursorAreaX = _unitLocationX - 1;
            _cursorAreaZ = _unitLocationZ + 1;
        }
        SetTilePosition();
        return _tilePosition;
    }
    /// <summary>
    /// From (2, 3) this gives (1, 2); from (3, 3) it gives (2, 3).
    /// </summary>
    public Vector2Int LowerLeftTileIndex()
    {
        if (_unitLocationX % 2 == 0)
        {
            _cursorAreaX = _unitLocationX - 1;
            _cursorAreaZ = _unitLocationZ - 1;
        }
        else
        {
            _cursorAreaX = _unitLocationX - 1;
            _cursorAreaZ = _unitLocationZ;
        }
        SetTilePosition();
        return _tilePosition;
    }

    /// <summary>
    /// From (2, 3) this gives (3, 3); from (3, 3) it gives (4, 4).
    /// </summary>
    public Vector2Int UpperRightTileIndex()
    {
        if (_unitLocationX % 2 == 0)
        {
            _cursorAreaX = _unitLocationX + 1;
            _cursorAreaZ = _unitLocationZ;
        }
        else
        {
            _cursorAreaX = _unitLocationX + 1;
            _cursorAreaZ = _unitLocationZ + 1;
        }
        SetTilePosition();
        return _tilePosition;
    }

    /// <summary>
    /// From (2, 3) this gives (3, 2); from (3, 3) it gives (4, 3).
    /// </summary>
    public Vector2Int LowerRightTileIndex()
    {
        if (_unitLocationX % 2 == 0)
        {
            _cursorAreaX = _unitLocationX + 1;
            _cursorAreaZ = _unitLocationZ - 1;
        }
        else
        {
            _cursorAreaX = _unitLocationX + 1;
            _cursorAreaZ = _unitLocationZ ;
        }
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int TwoUpperTileIndex()
    {
        _cursorAreaX = _unitLocationX;
        _cursorAreaZ = _unitLocationZ + 2;
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int TwoLowerTileIndex()
    {
        _cursorAreaX = _unitLocationX;
        _cursorAreaZ = _unitLocationZ - 2;
        SetTilePosition();
        return _tilePosition;
    }

    /// <summary>
    /// Two diagonal steps need no parity branch. From even x, two upper-right steps go (x+1, z)
    /// then (x+2, z+1); from odd x they go (x+1, z+1) then (x+2, z+1). Both end at x±2, z+1, and
    /// the lower cases end at z-1.
    /// </summary>
    public Vector2Int TwoUpperLeftTileIndex()
    {
        _cursorAreaX = _unitLocationX - 2;
        _cursorAreaZ = _unitLocationZ + 1;
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int TwoLowerLeftTileIndex()
    {
        _cursorAreaX = _unitLocationX - 2;
        _cursorAreaZ = _unitLocationZ - 1;
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int TwoUpperRightTileIndex()
    {
        _cursorAreaX = _unitLocationX + 2;
        _cursorAreaZ = _unitLocationZ + 1;
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int TwoLowerRightTileIndex()
    {
        _cursorAreaX = _unitLocationX + 2;
        _cursorAreaZ = _unitLocationZ - 1;
        SetTilePosition();
        return _tilePosition;
    }

    /// <summary>
    /// A straight step of three along z, with no check against the grid's seven columns.
    /// </summary>
    public Vector2Int ThreeUpperTileIndex()
    {
        _cursorAreaX = _unitLocationX;
        _cursorAreaZ = _unitLocationZ + 3;
        SetTilePosition();
        return _tilePosition;
    }

    public Vector2Int ThreeLowerTileIndex()
    {
        _cursorAreaX = _unitLocationX;
        _cursorAreaZ = _unitLocationZ - 3;
        SetTilePosition();
        return _tilePosition;
    }


    private void SetTilePosition()
    {
        _tilePosition.x = _cursorAreaX;
        _tilePosition.y = _cursorAreaZ;
    }
}
