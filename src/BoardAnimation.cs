/*
 * Plays the entry animations for a game board. On its first enable it hides the parent of any
 * PopupAppereanceAnimation object, reads the cell grid from GameBoard, and slides the ship box,
 * the cells and the cookie background into place while the avatar pops in. The other routines, a
 * scale-pulse drop, growing square reveals and random sprite playback, all read the same _board
 * grid, so they need OnEnable to have filled it first.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardAnimation : MonoBehaviour
{
    [SerializeField] private ShipPlacer _placer;
    [SerializeField] private RectTransform _avatar;
    public GameObject BackgroundForCookies;
    /// <summary>
    /// Every routine walks this grid with GetLength(0) and GetLength(1) and animates each cell's
    /// cellKeeper.
    /// </summary>
    Cell[,] _board;
    [Header("random animation")]
    [SerializeField] float _speedOfChange = 0.1f;
    [SerializeField] float _animationSpeed = 0.1f;

    [Header("Circle animation and 4 circles")]
    [SerializeField] private float _speedOfCirleAnimation = 0.1f;
    [SerializeField] private float _speedOfCirleAnimationCookie = 0.1f;
    /// <summary>
    /// OnEnable does its setup only once; later enables return at once, so the drop-in never
    /// replays.
    /// </summary>
    private bool _wasEnabled;
    private void OnEnable()
    {
        if (_wasEnabled)
            return;
        _wasEnabled = true;
        // The popup's parent is deactivated, not the popup itself, and the step is skipped if no
        // popup exists.
        var obj = FindObjectOfType<PopupAppereanceAnimation>();
        if (obj != null)
            obj.transform.parent.gameObject.SetActive(false);
        Debug.Log("Enable Board");
        // Must run before VertAnimWithCandies, which reads _board.
        _board = GetComponent<GameBoard>().m_board;
        BackgroundForCookies.SetActive(false);
        VertAnimWithCandies();
    }



    private void VertAnimWithCandies()
    {
        var shipBox = _placer.m_shipBox.transform;
        var pos = shipBox.position;
        // The ship box is raised 15 units and eased back to its saved position over 1.2 s, so it
        // falls into place.
        shipBox.position += Vector3.up * 15;
        shipBox.DOMove(pos, 1.2f).SetEase(Ease.OutExpo);


        for (int i = 0; i < _board.GetLength(0); i++)
        {
            for (int j = 0; j < _board.GetLength(1); j++)
            {

                var cell = _board[i, j].cellKeeper.transform;
                var posOfCell = cell.position;
                // The target position is saved before the offset, so each cell starts 15 units
                // below and rises back to where it was.
                cell.position -= Vector3.up * 15;
                cell.DOMove(posOfCell, 1.2f).SetEase(Ease.OutExpo);
            }
        }

        // The background was hidden in OnEnable, so it is shown again here and then slides up from
        // 15 units below, alongside the cells.
        BackgroundForCookies.SetActive(true);
        var bcpos = BackgroundForCookies.transform.position;
        var rt = BackgroundForCookies.transform;
        rt.position += Vector3.down * 15;
        var backgroundSeq = DOTween.Sequence();
        backgroundSeq.Append(rt.DOMove(bcpos, 1.2f).SetEase(Ease.OutExpo));

        // The avatar scales up from zero, and OutBack overshoots a little before settling. The 0.5
        // s delay starts the pop partway through the 1.2 s slide.
        _avatar.localScale = Vector3.zero;
        var avatarSeq = DOTween.Sequence();
        avatarSeq.Append(_avatar.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack)).SetDelay(0.5f);
    }

    /// <summary>
    /// A variant of the drop-in. Here the cells fall from 15 units above over 1.5 s, and each cell
    /// then runs a scale pulse from 0.9 to 0.8 and back to 0.9.
    /// </summary>
    private void VertAnim()
    {
        for (int i = 0; i < _board.GetLength(0); i++)
        {
            for (int j = 0; j < _board.GetLength(1); j++)
            {

                var cell = _board[i, j].cellKeeper.transform;
                var posOfCell = cell.position;
                cell.position += Vector3.up * 15;
                var seq = DOTween.Sequence();
                seq.Append(cell.DOMove(posOfCell, 1.5f).SetEase(Ease.OutExpo));
            }
        }



        BackgroundForCookies.SetActive(true);
        var bcpos = BackgroundForCookies.transform.position;
        var rt = BackgroundForCookies.transform;
        rt.position += Vector3.down * 15;
        var backgroundSeq = DOTween.Sequence();
        backgroundSeq.Append(rt.DOMove(bcpos, 1.5f).SetEase(Ease.OutExpo));

        // Each later cell's first scale step lasts 0.005 s longer. On a 10x10 board the last one
        // lasts 1.2 + 99 × 0.005 = 1.695 s.
        float time = 1.2f;
        for (int i = 0; i < _board.GetLength(0); i++)
        {
            for (int j = 0; j < _board.GetLength(1); j++)
            {
                var cell = _board[i, j].cellKeeper.transform;
                var seq = DOTween.Sequence();
                seq.Append(cell.DOScale(Vector3.one * 0.9f, time));
                seq.Append(cell.DOScale(Vector3.one * 0.8f, 0.3f));
                seq.Append(cell.DOScale(Vector3.one * 0.9f, 0.3f));
                time += 0.005f;
            }
        }
    }


    //SimpleCirle
    private void SimpleCirle()
    {
        // Starts at the centre. On a 10x10 board startX is 5 and increser reaches 5, so the last
        // square covers indices 0 through 9.
        int startX = _board.GetLength(0) / 2;
        int startY = _board.GetLength(1) / 2;
        StartCoroutine(ICircle(startX, startY, startX + 1));
        // Invoke looks the method up by its name string, so renaming SetActiveBackCookies breaks
        // this call.
        Invoke("SetActiveBackCookies", 2.2f);
    }

    void SetActiveBackCookies()
    {
        BackgroundForCookies.SetActive(true);
    }

    //CircleOf4
    private void CircleOf4()
    {
        int half = _board.GetLength(0) / 2;
        int halfY = _board.GetLength(1) / 2;
        int offset = 3;
        // Four reveals run at once, each 3 cells in from a quadrant corner. On a 10x10 board they
        // start at (3,3) with 6 steps, and at (8,3), (8,8) and (3,8) with 3 steps each.
        StartCoroutine(ICircle(offset, offset, half + 1));
        StartCoroutine(ICircle(half + offset, offset, half / 2 + 1));
        StartCoroutine(ICircle(half + offset, halfY + offset, half / 2 + 1));
        StartCoroutine(ICircle(offset, halfY + offset, half / 2 + 1));
    }


    /// <summary>
    /// Hides every cell, then on each tick reveals the square from start-increser to
    /// start+increser-1 on both axes. Nothing shows at increser 0, and the square then grows by one
    /// cell per side every _speedOfCirleAnimation seconds.
    /// </summary>
    IEnumerator ICircle(int startX, int startY, int maxIncreaser)
    {
        for (int i = 0; i < _board.GetLength(0); i++)
        {
            for (int j = 0; j < _board.GetLength(1); j++)
            {
                _board[i, j].cellKeeper.gameObject.SetActive(false);
            }
        }
        int increser = 0;
        while (increser < maxIncreaser)
        {
            for (int i = startX - increser; i < startX + increser; i++)
            {
                // Indices outside the board are skipped, so centres near an edge still work.
                if (i < 0 || i >= _board.GetLength(0)) continue;
                for (int j = startY - increser; j < startY + increser; j++)
                {
                    if (j < 0 || j >= _board.GetLength(1)) continue;
                    var sa = _board[i, j].cellKeeper.GetComponent<SpriteAnimation>();
                    // Cells whose SpriteAnimation reports playing or having played are neither
                    // shown nor re-scaled here.
                    if (sa.IsPlaying || sa.WasPlaying)
                        continue;
                    _board[i, j].cellKeeper.gameObject.SetActive(true);
                    sa.DontPlay();
                    var seq = DOTween.Sequence();
                    var trans = _board[i, j].cellKeeper.transform;
                    // The scale starts at 0.1 and wobbles through 0.7, 0.8, 0.75, 0.9 and 0.85,
                    // ending at 0.9 after six 0.2 s steps, 1.2 s in all.
                    trans.localScale = Vector3.one * 0.1f;
                    float timeScale = 1f;
                    seq.Append(trans.DOScale(Vector3.one * 0.7f, 0.2f * timeScale));
                    seq.Append(trans.DOScale(Vector3.one * 0.8f, 0.2f * timeScale));
                    seq.Append(trans.DOScale(Vector3.one * 0.75f, 0.2f * timeScale));
                    seq.Append(trans.DOScale(Vector3.one * 0.9f, 0.2f * timeScale));
                    seq.Append(trans.DOScale(Vector3.one * 0.85f, 0.2f * timeScale));
                    seq.Append(trans.DOScale(Vector3.one * 0.9f, 0.2f * timeScale));
                }
            }
            increser++;
            yield return new WaitForSeconds(_speedOfCirleAnimation);
        }
        yield break;
    }


    IEnumerator IRandomAnimation()
    {
        List<DoubleOfInts> nums = new List<DoubleOfInts>();

        for (int i = 0; i < _board.GetLength(0); i++)
        {
            for (int j = 0; j < _board.GetLength(1); j++)
            {
                var sa = _board[i, j].cellKeeper.GetComponent<SpriteAnimation>();
                // Every cell is reset to its first sprite and given the shared frame delay before
                // any cell starts.
                sa.SetFirstSprite();
                sa.DelatBetweenSprites = _animationSpeed;
                nums.Add(new DoubleOfInts() { A = i, B = j });
            }
        }

        while (nums.Count > 0)
        {
            // Up to four cells start per tick. Picks are removed, so each cell plays at most once.
            for (int i = 0; i < 4 && nums.Count > 0; i++)
            {
                var num = GetRandomNum(nums);
                _board[num.A, num.B].cellKeeper.GetComponent<SpriteAnimation>().StartAnimationOnce(null);
            }
            // A 10x10 board, 100 cells picked four at a time, takes 25 ticks, or 2.5 s with the
            // default 0.1.
            yield return new WaitForSeconds(_speedOfChange);
        }
    }

    private DoubleOfInts GetRandomNum(List<DoubleOfInts> nums)
    {
        // Unity's integer Random.Range excludes the upper bound, so ind is always a valid index.
        // The callers only ask while the list is non-empty.
        int ind = Random.Range(0, nums.Count);
        var doi = nums[ind];
        nums.RemoveAt(ind);

        return doi;
    }

}
