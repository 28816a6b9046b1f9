/*
 * Defines the mesh editing modes and two contracts. A command object holds an untyped argument and
 * can be validated and run. A tool exposes its mode, selection state and UV settings, and performs
 * material, face, edge and hole operations. The tool's Mode can be set, and ModeChanged carries
 * the new mode so listeners can follow switches.
 */
using System;
using UnityEngine;

using Battlehub.ProBuilderIntegration;

using UnityEngine.Events;
using Battlehub.RTCommon;

namespace Battlehub.RTBuilder
{
    /// <summary>
    /// The modes cover whole objects, single element kinds and a PolyShape mode.
    /// </summary>
    public enum ProBuilderToolMode
    {
        Object,
        Vertex,
        Edge,
        Face,
        PolyShape,
    }

    public interface IProBuilderCmd
    {
        object Arg { get; set; }
        /// <summary>
        /// The result comes back as object, so callers must cast it to the type they expect.
        /// </summary>
        object Run();
        bool Validate();
    }

    public interface IProBuilderTool
    {
        event Action SelectionChanged;
        event Action<ProBuilderToolMode> ModeChanged;
        ProBuilderToolMode Mode { get; set; }
        bool HasSelection { get; }
        bool HasSelectedFaces { get; }
        PBAutoUnwrapSettings UV { get; }
        bool UVEditingMode { get; set; }
        IMeshEditor GetEditor();

        void UpdatePivot();
        void ApplyMaterial(Material material);
        /// <summary>
        /// This overload adds a camera and a mouse position on top of the material-only overload.
        /// </summary>
        void ApplyMaterial(Material material, Camera camera, Vector3 mousePosition);
        void SelectFaces(Material material);
        void UnselectFaces(Material material);
        void DeleteFaces();
        void SubdivideFaces();
        void SubdivideEdges();
        void SelectHoles();
        void FillHoles();
        void Subdivide();
    }
}
