/*
 * Holds one unit's battle values. Awake starts HP at the maximum and attack at the minimum.
 * AttackMax and AttackMin switch attack between its two bounds, Damage lowers HP without going
 * below zero, and the two ratio methods give fill amounts for the bars.
 */
using UnityEngine;

/// <summary>
/// A unit's battle values: HP, the attack that the tile under it sets, and how far it reaches.
/// </summary>
public class BattleController : MonoBehaviour
{
    [SerializeField]
    private string _name;
    [SerializeField]
    private int _maxHp;
    [SerializeField]
    private int _attackMin;
    [SerializeField]
    private int _attackMax;
    [SerializeField]
    private int _reach = 1;
    public bool _isKing;

    private int _hp;
    private int _attack;

    void Awake()
    {
        _hp = _maxHp;
        _attack = _attackMin;
    }

    public int HP()
    {
        return _hp;
    }

    public int Attack()
    {
        return _attack;
    }

    public string Name()
    {
        return _name;
    }

    public int Reach()
    {
        return _reach;
    }

    public float GetHpPerMax()
    {
        return (float)_hp / _maxHp;
    }

    public float GetAttackPerMax()
    {
        // Example: a Hero whose attack is 4 with a maximum of 7 gives 4 / 7 ≈ 0.57.
        return (float)_attack / _attackMax;
    }

    public void AttackMax()
    {
        _attack = _attackMax;
    }

    public void AttackMin()
    {
        _attack = _attackMin;
    }

    public void Damage(int _damage)
    {
        // Example: 3 HP hit for 5 becomes -2 and is then clamped to 0.
        _hp -= _damage;
        if (_hp < 0)
        {
            _hp = 0;
        }
    }
}
