/*
 * Declares KeyFrame with only an empty parameterless constructor and no state.
 */
namespace Vision.Player
{
    public class KeyFrame
    {
        public KeyFrame()
        {

        }
    }
}
