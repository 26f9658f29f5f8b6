/*
 * Invokes a serialized UnityEvent each time the component becomes enabled, including on first
 * activation.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Actions
{
    public class OnEnableDo : MonoBehaviour
    {
        [SerializeField] private UnityEvent _event;

        private void OnEnable()
        {
            _event.Invoke();
        }
    }
}
