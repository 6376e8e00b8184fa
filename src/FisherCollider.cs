/*
 * When the hook enters this trigger, it lands the fish if one is on the hook and otherwise resets
 * the hook.
 */
using UnityEngine;

public class FisherCollider : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Hook"))
        {
            var hook = collision.GetComponent<HookController>();

            if (hook.FishOnHook)
            {
                hook.CatchFish();
            }
            else
            {
                hook.ResetHook();
            }
        }
    }
}
