/*
 * A hex tile keeps the last collider that stays in its trigger and, on every physics step it
 * stays, sets that unit's attack to its maximum when the tile type matches the unit's type number,
 * or to its minimum otherwise. It also reports its occupant through Unit().
 */
using UnityEngine;

public class HexTileController : MonoBehaviour
{
    private GameObject _unit;
    [SerializeField]
    private TileType _tileType;

    public enum TileType
    {
        None,
        River,
        Wasteland,
        Water,
        Desert,
        Gold,
        Lake,
        Coal
    }

    /// <summary>
    /// Any collider staying here is treated as a unit: UnitBuff reads UnitController and
    /// BattleController from it.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        _unit = other.gameObject;
        UnitBuff();
    }

    private void OnTriggerExit(Collider other)
    {
        // Cleared whichever collider leaves, so Unit() returns null until the next OnTriggerStay.
        _unit = null;
    }

    public GameObject Unit()
    {
        return _unit;
    }

    private void UnitBuff()
    {
        var _type = _unit.GetComponent<UnitController>().TypeNumber();
        // The pairs are River 1, Wasteland 2, Water 3, Desert 4, Gold 5, Lake 6 and Coal 7. A type
        // 3 unit on Water gets AttackMax, and on River gets AttackMin; a None tile always gives
        // AttackMin.
        if(_tileType == TileType.River && _type == 1)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }else if (_tileType == TileType.Wasteland && _type == 2)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }
        else if (_tileType == TileType.Water && _type == 3)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }
        else if (_tileType == TileType.Desert && _type == 4)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }
        else if (_tileType == TileType.Gold && _type == 5)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }
        else if (_tileType == TileType.Lake && _type == 6)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }
        else if (_tileType == TileType.Coal && _type == 7)
        {
            _unit.GetComponent<BattleController>().AttackMax();
        }
        else
        {
            _unit.GetComponent<BattleController>().AttackMin();
        }
    }
}
