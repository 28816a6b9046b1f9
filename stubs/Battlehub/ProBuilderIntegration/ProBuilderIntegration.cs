// Stand-in for Battlehub.ProBuilderIntegration types that the copied RTBuilder interfaces of the first commit name
// (IMaterialPaletteManager: MaterialPalette; IProBuilderTool: PBAutoUnwrapSettings, IMeshEditor). Nothing calls their members.
using UnityEngine;

namespace Battlehub.ProBuilderIntegration
{
    public class MaterialPalette : ScriptableObject
    {
    }

    public class PBAutoUnwrapSettings
    {
    }

    public interface IMeshEditor
    {
    }
}
