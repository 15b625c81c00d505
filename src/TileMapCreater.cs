/*
 * Spawns a random hex board and re-indexes it into a 12 by 7 grid. CreateHexTileMap instantiates
 * tiles in a staggered layout into _tileArray. ArraySoart then splits each x column into even-z
 * and odd-z rows of _sortedTileArray and fills every empty slot with _rabbish, so GetTile returns
 * that object rather than null. It must run after CreateHexTileMap.
 */
using UnityEngine;

public class TileMapCreater : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _hexTilePrefab;

    [SerializeField]
    private float _mapWidth = 4;
    [SerializeField]
    private float _mapHeight = 10;
    [SerializeField]
    private float _tileXOffset = 1.5f;
    [SerializeField]
    private float _tileZOffset = 0.435f; 

    /// <summary>
    /// Sized for x up to 5 and z up to 12, so _mapWidth must stay at 5 or below and _mapHeight at
    /// 12 or below.
    /// </summary>
    private GameObject[,] _tileArray = new GameObject[6, 13];

    private GameObject[,] _sortedTileArray = new GameObject[12, 7];
    /// <summary>
    /// Placeholder that ArraySoart puts into every sorted slot without a tile.
    /// </summary>
    public GameObject _rabbish;
    [SerializeField]
    private GameObject _parent;

    public GameObject GetTile(int x, int z)
    {
        return _sortedTileArray[x, z];
    }

    /// <summary>
    /// 12 and 7, the sizes of the sorted grid.
    /// </summary>
    public int GetLength0()
    {
        return _sortedTileArray.GetLength(0);
    }
    public int GetLength1()
    {
        return _sortedTileArray.GetLength(1);
    }

    public void CreateHexTileMap()
    {
        // Both bounds are inclusive, so the defaults give x 0 to 4 and z 0 to 10, which is 55
        // tiles.
        for (int x = 0; x <= _mapWidth; x++)
        {
            for (int z = 0; z <= _mapHeight; z++)
            {
                // The value is an integer from 0 to 29, and 8 to 29 become 0. Prefab 0 is
                // therefore picked 23 times in 30, and each of prefabs 1 to 7 once in 30, so at
                // least eight prefabs are needed.
                int _randomValue = Random.Range(0, 30);
                if (_randomValue >= 8)
                {
                    _randomValue = 0;
                }
                GameObject hexTile = Instantiate(_hexTilePrefab[_randomValue]);

                // Odd z rows shift half a tile along x: tile (1, 3) sits at (2.25, 0, 1.305).
                if (z % 2 == 0)
                {
                    hexTile.transform.position = new Vector3(
                        x * _tileXOffset, 0f,
                        z * _tileZOffset);
                }
                else
                {
                    hexTile.transform.position = new Vector3(
                        x * _tileXOffset + _tileXOffset / 2, 0f,
                        z * _tileZOffset);
                }

                hexTile.transform.parent = _parent.transform;
                _tileArray[x, z] = hexTile;
            }
        }
    }

    public void ArraySoart()
    {
        // Column k of _tileArray becomes sorted row 2k (even z, 7 slots) and row 2k+1 (odd z, 6
        // slots). With the default height, z 12 and z 11 were never filled, so those reads give
        // null and are later replaced by _rabbish. Rows 10 and 11 are never assigned.
        for (int i = 0; i < 7; i++)
        {
            _sortedTileArray[0, i] = _tileArray[0, i * 2];
        }

        for (int i = 0; i < 6; i++)
        {
            _sortedTileArray[1, i] = _tileArray[0, i * 2 + 1];
        }

        for (int i = 0; i < 7; i++)
        {
            _sortedTileArray[2, i] = _tileArray[1, i * 2];
        }

        for (int i = 0; i < 6; i++)
        {
            _sortedTileArray[3, i] = _tileArray[1, i * 2 + 1];
        }

        for (int i = 0; i < 7; i++)
        {
            _sortedTileArray[4, i] = _tileArray[2, i * 2];
        }

        for (int i = 0; i < 6; i++)
        {
            _sortedTileArray[5, i] = _tileArray[2, i * 2 + 1];
        }

        for (int i = 0; i < 7; i++)
        {
            _sortedTileArray[6, i] = _tileArray[3, i * 2];
        }

        for (int i = 0; i < 6; i++)
        {
            _sortedTileArray[7, i] = _tileArray[3, i * 2 + 1];
        }

        for (int i = 0; i < 7; i++)
        {
            _sortedTileArray[8, i] = _tileArray[4, i * 2];
        }

        for (int i = 0; i < 6; i++)
        {
            _sortedTileArray[9, i] = _tileArray[4, i * 2 + 1];
        }
        // Sorted row 9 (the odd z tiles of x=4) is destroyed, leaving the board with 9 usable
        // rows; Destroy takes effect at the frame's end, so its slots are emptied here.
        for(int i = 0; i < 6; i++)
        {
            Destroy(_sortedTileArray[9, i]);
            _sortedTileArray[9, i] = null;
        }
        for (int i = 0; i < _sortedTileArray.GetLength(0); i++)
        {
            for (int j = 0; j < _sortedTileArray.GetLength(1); j++)
            {
                if(_sortedTileArray[i,j] == null)
                {
                    _sortedTileArray[i, j] = _rabbish;
                }
            }
        }
    }
}
