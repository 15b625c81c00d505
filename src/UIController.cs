/*
 * Drives the battle HUD for GameSceneDirector: the character info panel, action buttons, turn
 * banners, the end overlay and the quit dialog. For a clicked unit the director calls
 * OnClickedCharacter, then GetCharacter and then AppearAttackButton. GetCharacter copies the
 * unit's data into fields and shows them, and AppearAttackButton then reads the player number
 * those fields hold. Sounds are borrowed from the director's public AudioSources.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    [SerializeField]
    private GameObject _sceneDrectorObject;
    private GameSceneDirector _sceneDirector;

    [SerializeField]
    private GameObject _characterInfomation;
    [SerializeField]
    private GameObject _moveButton;
    [SerializeField]
    private GameObject _attackButton;
    [SerializeField]
    private GameObject _exceptionButton;
    [SerializeField]
    private GameObject _cancelButton;
    [SerializeField]
    private Text _characterNameText;
    /// <summary>
    /// Indexed by unit type number minus one, so it needs seven entries for types 1 to 7.
    /// </summary>
    [SerializeField]
    private RenderTexture[] _renderTexture;
    [SerializeField]
    private RawImage _characterImage;
    [SerializeField]
    private Text _hpBarText;
    [SerializeField]
    private Text _attackBarText;
    [SerializeField]
    private Image _hpBarImage;
    [SerializeField]
    private Image _attackBarImage;
    [SerializeField]
    private GameObject _kingImage;

    [SerializeField]
    private GameObject _playerTurnDisplay;
    [SerializeField]
    private GameObject _opponentTurnDisplay;

    [SerializeField]
    private GameObject _blackCurtain;

    [SerializeField]
    private GameObject _finished;

    /// <summary>
    /// Zero-based: a unit of type 1 is stored as 0.
    /// </summary>
    private int _unitTypeNumber;
    private int _playerNumber;
    private string _characterName;
    private int _hp;
    private int _attack;
    private BattleController _battleController;

    [SerializeField]
    private GameObject _finishIcon;
    [SerializeField]
    private GameObject _finishMessage;
    [SerializeField]
    private GameObject _finishYesButton;
    [SerializeField]
    private GameObject _finishNoButton;

    private void Awake()
    {
        _sceneDirector = _sceneDrectorObject.GetComponent<GameSceneDirector>();
    }


    public void OnClickedCharacter(float _hpBarPercent,float _attackBarPercent)
    {
        _characterInfomation.SetActive(true);
        _hpBarImage.fillAmount = _hpBarPercent;
        _attackBarImage.fillAmount = _attackBarPercent;
    }

    /// <summary>
    /// Runs after DisplayCharacterInfo has turned the button on for player 1, and hides it again
    /// when CanAttack is false; player 2 units never get it.
    /// </summary>
    public void AppearAttackButton(bool _canAttack)
    {
        if (!_canAttack || _playerNumber == 2)
        {
            _attackButton.SetActive(false);
        }
        else
        {
            _attackButton.SetActive(true);
        }
    }

    public void OnInfoCancelButtonClicked()
    {
        _characterInfomation.SetActive(false);
    }

    public void OnMoveButtonClicked()
    {
        _characterInfomation.SetActive(false);
        // The info panel closes and only the cancel button stays, while cursors are shown for the
        // move.
        _cancelButton.SetActive(true);
    }

    public void OnAttackButtonClicked()
    {
        _characterInfomation.SetActive(false);
        _exceptionButton.SetActive(true);
        _cancelButton.SetActive(true);
    }

    public void OnExceptionButtonClicked()
    {
        _cancelButton.SetActive(false);
        _exceptionButton.SetActive(false);
    }

    public void OnClickedActionCancelButton()
    {
        _cancelButton.SetActive(false);
        _exceptionButton.SetActive(false);
    }

    /// <summary>
    /// Player 2 units show no action buttons, and the king badge appears only for the player 1
    /// king.
    /// </summary>
    private void DisplayCharacterInfo()
    {
        if (_playerNumber == 2)
        {
            _attackButton.SetActive(false);
            _moveButton.SetActive(false);
        }
        else
        {
            _attackButton.SetActive(true);
            _moveButton.SetActive(true);
        }
        if (_battleController._isKing && _playerNumber == 1)
        {
            _kingImage.SetActive(true);
        }
        else
        {
            _kingImage.SetActive(false);
        }
        _characterNameText.text = _characterName;
        _hpBarText.text = _hp.ToString();
        _attackBarText.text = _attack.ToString();
       _characterImage.texture = _renderTexture[_unitTypeNumber];
    }
    public void GetCharacter(GameObject _unit)
    {
        _battleController = _unit.GetComponent<BattleController>();
        // TypeNumber is 1-based while _renderTexture is 0-based, hence the minus one.
        _unitTypeNumber = _unit.GetComponent<UnitController>().TypeNumber() - 1;
        _playerNumber = _unit.GetComponent<UnitController>().GetPlayer();
        _characterName = _battleController.Name();
        _hp = _unit.GetComponent<BattleController>().HP();
        _attack = _unit.GetComponent<BattleController>().Attack();
        DisplayCharacterInfo();
    }

    public void DisplayPlayerTurnImage()
    {
        _blackCurtain.SetActive(true);
        _playerTurnDisplay.SetActive(true);
    }

    public void DisplayOpponentTurnImage()
    {
        _blackCurtain.SetActive(true);
        _opponentTurnDisplay.SetActive(true);
    }

    /// <summary>
    /// Both Hidden methods also turn off the shared black curtain. PlayerTurnDuration therefore
    /// hides the opponent banner before showing the player one, so the curtain comes back on.
    /// </summary>
    public void HiddenPlayerTurnImage()
    {
        _playerTurnDisplay.SetActive(false);
        _blackCurtain.SetActive(false);
    }

    public void HiddenOpponentTurnImage()
    {
        _opponentTurnDisplay.SetActive(false);
        _blackCurtain.SetActive(false);
    }

    /// <summary>
    /// Shows the end overlay 1.5 s in, within the 2 s that EndSceneLoad waits before loading the
    /// result scene.
    /// </summary>
    public IEnumerator Finished()
    {
        yield return new WaitForSeconds(1.5f);
        _finished.SetActive(true);
        _blackCurtain.SetActive(true);  
    }

    /// <summary>
    /// Swaps the finish icon for the confirm message; Yes quits the application, and No restores
    /// the icon.
    /// </summary>
    public void ClickFinishIcon()
    {
        _sceneDirector._infoSound.Play();
        _finishIcon.SetActive(false);
        _finishMessage.SetActive(true);
    }

    public void ClickFinishYesButton()
    {
        _sceneDirector._infoSound.Play();
        Application.Quit();
    }

    public void ClickFinishNoButton()
    {
        _sceneDirector._cancelSound.Play();
        _finishMessage?.SetActive(false);
        _finishIcon?.SetActive(true);
    }
}
