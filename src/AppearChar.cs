using DG.Tweening;
using UnityEngine;

public class AppearChar : MonoBehaviour
{
    public GameObject Character;

    /// <summary>
    /// Shows the character, growing it from zero to its scale.
    /// </summary>
    public void Appear()
    {
        Character.SetActive(true);
        Vector3 defaultScale = Character.transform.localScale;
        Character.transform.DOKill(true);
        Character.transform.localScale = Vector3.zero;
        Character.transform.DOScale(defaultScale, 0.3f).SetEase(Ease.OutBack);
    }
}
