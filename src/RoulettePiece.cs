/*
 * Holds one wheel cell's number and win flag and shows the matching sprite; RouletteController
 * sets them through Init and reads the flag with IsWin after its raycast hits the piece.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ルーレットの制御
/// </summary>
public class RoulettePiece : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private Sprite winSprite;

    [SerializeField]
    private Sprite failSprite;

    [SerializeField]
    private int num;

    [SerializeField]
    private bool isWin;

    public void Init(int n, bool win = false)
    {
        // A negative n keeps the current number and only changes the win state.
        if (n >= 0) {
            num = n;
        }
        isWin = win;

        if (isWin) {
            image.sprite = winSprite;
        }
        else {
            image.sprite = failSprite;
        }
    }

    public int GetNum() {
        return num;
    }
    public bool IsWin() {
        return isWin;
    }
}
