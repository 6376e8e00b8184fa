/*
 * Forwards LaunchHook calls to the assigned HookController, which applies the launch impulse.
 */
using UnityEngine;

public class PuppetController : MonoBehaviour
{
    [SerializeField] private HookController _hookC;

    public void LaunchHook()
    {
        _hookC.LaunchHook();
    }
}
