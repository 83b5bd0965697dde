/*
 * Three lifecycle states, with unInitialized as the default zero value.
 */
namespace DaldeRex;

public enum StateMachine
{
    unInitialized,
    idle,
    busy
}
