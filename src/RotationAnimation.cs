/*
 * Spins the object about its z axis at _rotationSpeed degrees per second, 20 by default, stepping
 * once per frame in an endless coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotationAnimation : MonoBehaviour
{
    [SerializeField]
    private float _rotationSpeed = 20;

    private IEnumerator Start()
    {
        while (true)
        {
            transform.Rotate(Vector3.back, Time.deltaTime * _rotationSpeed);
            yield return new WaitForEndOfFrame();
        }
    }
}
