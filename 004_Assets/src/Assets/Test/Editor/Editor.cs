/*
 * A static class whose Main method takes no arguments and does nothing.
 */
using UnityEngine;

namespace Vision.MovieDirector
{
    public static class Editor
    {
        public static void Main()
        {
        }
    }
}
