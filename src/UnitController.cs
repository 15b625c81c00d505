/*
 * Per-unit component that reports the unit's type number, its owning player and the last tile it
 * entered, and places the unit onto a clicked cursor. TypeNumber returns the same integer as the
 * enum value, with NONE and any unlisted value giving -1. MoveUnit sets the transform directly, so
 * the move is an instant jump rather than an animated walk.
 */
using UnityEngine;

public class UnitController : MonoBehaviour
{
    private Vector3 _moveDirection = Vector3.zero;
    [SerializeField]
    private float _gravity = 20.0f;

    private CharacterController _controller;
    private Animator _animator;
    private int _player;
    public TYPE _type;
    public Vector3 _position;
    public Vector3 _oldPosition;
    private GameObject _tile;
    public enum TYPE
    {
        NONE = -1,
        DOG = 1,
        FOOT = 2,
        LICH = 3,
        GRUNT = 4,
        GOLEM = 5,
        WIZARD = 6,
        HERO = 7
    }

    public int TypeNumber()
    {
        var _typeNumber = -1;
        if (_type == TYPE.DOG)
        {
            _typeNumber = 1;
        }else if(_type == TYPE.FOOT)
        {
            _typeNumber = 2;
        }
        else if (_type == TYPE.LICH)
        {
            _typeNumber = 3;
        }
        else if (_type == TYPE.GRUNT)
        {
            _typeNumber = 4;
        }
        else if (_type == TYPE.GOLEM)
        {
            _typeNumber = 5;
        }
        else if (_type == TYPE.WIZARD)
        {
            _typeNumber = 6;
        }
        else if (_type == TYPE.HERO)
        {
            _typeNumber = 7;
        }
        return _typeNumber;
    }

    public GameObject CurrentLocation()
    {
        return _tile;
    }

    /// <summary>
    /// Adds to _player, which starts at 0, so a single SetPlayer(1) makes the unit player 1.
    /// </summary>
    public void SetPlayer(int _addNumber)
    {
        _player += _addNumber;
    }
    public int GetPlayer()
    {
        return _player;
    }

    void Start()
    {
        _controller = GetComponent<CharacterController>();
        _animator = GetComponent<Animator>();
    }

    void Update()
    {
        _moveDirection.y -= _gravity * Time.deltaTime;
    }

    /// <summary>
    /// _tile keeps the last Tile-tagged trigger entered and is not cleared on exit.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Tile")
        {
            _tile = other.gameObject;
        }
    }

    public void MoveUnit(GameObject _cursor)
    {
        Vector3 _pos = _cursor.transform.position;
        // The cursor's x and z are kept, and the height is fixed at 0.1 whatever the cursor's own
        // height.
        _pos.y = 0.1f;
        transform.position = _pos;
    }
}
