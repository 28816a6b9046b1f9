// Stand-in for Battlehub.RTCommon types that the copied RTCommon interfaces of the first commit name
// (IInput: MultitouchEmulator, InputAxis; Delegates: Record, the undo record). Nothing calls their members.
namespace Battlehub.RTCommon
{
    public class MultitouchEmulator
    {
    }

    public enum InputAxis { X, Y, Z, Horizontal, Vertical }

    public class Record
    {
    }
}
