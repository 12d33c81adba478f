/*
 * Five interaction states of a UI element, numbered 0 (Default) to 4 (Disabled).
 */
namespace Tiny
{
public enum UIInteractionState
{
    Default,
    Hover,
    Pushed,
    Released,
    Disabled
}
}
