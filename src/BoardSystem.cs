/*
 * Holds a board's Cell array, given through SetBoard, and can push one visual effect to every
 * cell's keeper; SetBoard must come before ClearBoardWithEffect.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "BoardSystem", menuName = "System/BoardSystem")]
public class BoardSystem : ScriptableObject
{
    Cell[] m_board;

    public void SetBoard(Cell[] board)
    {
        m_board = board;
    }

    public Cell[] Board => m_board;


    public void ClearBoardWithEffect(CellKeeper.VISUAL_EFFECT effect)
    {
        for (int i = 0; i < Board.Length; i++)
        {
            Board[i].cellKeeper.SetVisualEffect(effect);
        }
    }

}
