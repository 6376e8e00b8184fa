using UnityEngine.InputSystem;

/// <summary>
/// The input actions of the hook, as Unity generates them from the input-actions asset: one map,
/// Keyboard, with the action Pull on the space key.
/// </summary>
public class HookControls
{
    public KeyboardActions Keyboard { get; } = new KeyboardActions();

    public class KeyboardActions
    {
        public InputAction Pull { get; } = new InputAction("<Keyboard>/space");

        public void Enable() => Pull.Enable();

        public void Disable() => Pull.Disable();
    }
}
