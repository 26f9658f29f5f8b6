using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCell : MonoBehaviour {

    private Image _imageRenderer;
    /// <summary>
    /// Ранг игрока
    /// </summary>
    public Text PlayerRank;
    /// <summary>
    /// Иконка игрока
    /// </summary>
    public RawImage PlayerIcon;
    /// <summary>
    /// Имя игрока
    /// </summary>
    public Text PlayerName;
    /// <summary>
    /// Очки игрока
    /// </summary>
    public Text PlayerScore;

    public Sprite MyPlayer;
    public Sprite NotMyPlayer;

    private void Awake()
    {
        // The cell needs an Image on the same object; without one, SetPlayer throws when it sets
        // the background.
        _imageRenderer = GetComponent<Image>();
    }

    /// <summary>
    /// Ставит все поля ячейки и меняет бэкграунд, если этот игрок - мы
    /// </summary>
    public void SetPlayer(int playerRank, Texture2D playerIcon, string playerName, int playerScore, bool isMyPlayer)
    {
        // Rank and score are shown as plain integers with no formatting or padding.
        PlayerRank.text = playerRank.ToString();
        PlayerIcon.texture = playerIcon;
        PlayerName.text = playerName;
        PlayerScore.text = playerScore.ToString();

        // Our own row gets the MyPlayer sprite; every other row gets NotMyPlayer, so a reused cell
        // never keeps the old highlight.
        if (isMyPlayer)
        {
            _imageRenderer.sprite = MyPlayer;
        }
        else
        {
            _imageRenderer.sprite = NotMyPlayer;
        }
    }
}
