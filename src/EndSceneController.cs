using UnityEngine;

/// <summary>
/// Sits in WinScene and LoseScene and receives the result that GameSceneDirector hands over.
/// </summary>
public class EndSceneController : MonoBehaviour
{
    public bool _isWin;
    public int[] _unitTypeNumbers = new int[5];
}
