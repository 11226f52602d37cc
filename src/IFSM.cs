/*
 * Contract for a state machine addressed by string state names, offering queued and immediate
 * transitions, with self-transitions allowed only through a flag that defaults to false.
 */
using Chaos;

public interface IFSM
{
    string currentStateName { get; }
    string previousStateName { get; }
    string defaultStateName { get; set; }
    void QueueChangeState(string targetStateName, bool allowSelfTransition = false);
    void ChangeState(string targetStateName, bool allowSelfTransition = false);
    bool HasState(string stateName);
    bool AnyStateUpdate();

}
