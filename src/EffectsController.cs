/*
 * Lets the effect turn itself off by deactivating its whole GameObject.
 */
using UnityEngine;

public class EffectsController : MonoBehaviour
{
    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
