/*
 * Polls Space, W and the Jump button every frame and exposes whether any of them is held.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager> {
    public bool JumpPressed { get; private set; }

    private void Awake()
    {
        JumpPressed = false;
    }

    private void Update()
    {
        JumpPressed = Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.W) || Input.GetButton("Jump");
    }
}
