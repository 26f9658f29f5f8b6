/*
 * Moves background elements by a set fraction of the camera's motion each frame, after other
 * updates have run. Awake stores each element's start position and its offset from the camera at
 * the element's depth. LateUpdate then places each element between its start point and the point
 * that keeps that offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParalaxHandler : MonoBehaviour
{
    [SerializeField]
    private List<ParalaxElement> _pralaxElements;

    private void Awake()
    {
        Vector3 startCam = Camera.main.transform.position;
        for (int i = 0; i < _pralaxElements.Count; i++)
        {
            startCam.z = _pralaxElements[i].Object.transform.position.z;
            _pralaxElements[i]._startPos = _pralaxElements[i].Object.transform.position;
            _pralaxElements[i]._previousPos = _pralaxElements[i]._startPos;
            _pralaxElements[i]._startDif = startCam - _pralaxElements[i].Object.transform.position;
        }
    }

    void LateUpdate()
    {
        Vector3 cameraPos = Camera.main.transform.position;
        for (int i = 0; i < _pralaxElements.Count; i++)
        {
            UpdateParalaxPosition(_pralaxElements[i], cameraPos);
        }
    }

    private void UpdateParalaxPosition(ParalaxElement el, Vector3 camera)
    {
        camera.z = el.Object.transform.position.z;
        // A paralaxPower of 0 keeps the element at its start, and 1 moves it with the camera. At
        // 0.5, a camera shift of 10 units moves the element 5, and its z stays unchanged.
        Vector3 targetPos = Vector3.Lerp(el._startPos, camera - el._startDif, el.paralaxPower);
        
        el.Object.transform.position = targetPos;
        el._previousPos = el.Object.transform.position;
    }
}

[Serializable]
public class ParalaxElement
{
    public string name;
    public GameObject Object;
    public float paralaxPower;
    internal Vector3 _previousPos;

    internal Vector3 _startPos;

    internal Vector3 _startDif;
}
