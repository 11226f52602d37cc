/*
 * Contract for a state with enter and exit hooks plus per-frame, fixed-step and late update
 * callbacks.
 */
using Chaos;

public interface IState
{
    string name { get; set; }

    void OnEnter();

    void OnExit();

    void Update();

    void FixedUpdate();

    void LateUpdate();
}
