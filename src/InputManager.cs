/*
 * Creates the HookControls input map in Awake, which runs before OnEnable, so the map exists when
 * it is enabled. It then routes the Pull action to HookController.OnPullInput while this component
 * is enabled.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private HookControls _hookControls;

    [SerializeField] private HookController _hookController;

    private void Awake()
    {
        _hookControls = new HookControls();
    }

    private void OnEnable()
    {
        _hookControls.Keyboard.Enable(); // Set input

        // Asignar controles
        _hookControls.Keyboard.Pull.started += _hookController.OnPullInput;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnDisable()
    {
        _hookControls.Keyboard.Disable();
        _hookControls.Keyboard.Pull.started -= _hookController.OnPullInput;
    }
}
