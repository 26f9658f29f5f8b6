using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Activates the given GameObject while the slider's value is at or below the set number,
/// and deactivates it otherwise.
/// </summary>
[RequireComponent(typeof(Slider))]
public class DisableObjectOnLowerNumber : MonoBehaviour
{
    /// <summary>
    /// Reacts through the slider's value event, with a first check in Start so the object matches
    /// the initial value.
    /// </summary>
    public GameObject ToDisableGameObject;

    private Slider _slider;

    public float LowerNumber = -79.8f;

    private void Start()
    {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(CheckForLowerNumber);

        CheckForLowerNumber(_slider.value);
    }

    public void CheckForLowerNumber(float value)
    {
        // Active only when the value is at or below LowerNumber, for example -80 against -79.8.
        ToDisableGameObject.SetActive(value <= LowerNumber);
    }
}
