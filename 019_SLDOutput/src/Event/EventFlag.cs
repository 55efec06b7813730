/*
 * Three-valued flag saying whether an event occurred or needs reset.
 */
namespace SLDOutput.Event;

public enum EventFlag
{
    No,
    Yes,
    Notify
}
