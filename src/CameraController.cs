/*
 * Pins the camera at height 0 while the target is at or above y = 0. Once the target drops below
 * that line, the camera tracks the target's height instead. The camera's x and z are never
 * changed.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private Transform _target;

    private bool _followingTarget;

    private void Update()
    {
        if (_target.position.y < 0f)
        {
            _followingTarget = true;
        }
        else
        {
            _followingTarget = false;
        }
    }

    /// <summary>
    /// Runs after every Update, so the flag set this frame is already current when the camera
    /// moves.
    /// </summary>
    private void LateUpdate()
    {
        if (_followingTarget) 
        {
            FollowTarget(); 
        }
        else
        {
            transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
        }
    }

    private void FollowTarget()
    {
        transform.position = new Vector3(transform.position.x, _target.position.y, transform.position.z);
    }
}
