/*
 * Four docking positions; an unset value defaults to top, the zero member.
 */
namespace DaldeRex;

public enum ToolStripDockingPanel
{
    top,
    left,
    right,
    bottom
}
