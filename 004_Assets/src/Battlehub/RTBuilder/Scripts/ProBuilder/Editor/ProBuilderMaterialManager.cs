/*
 * Declares a material palette service that reports readiness and exposes its current palette.
 * Callers can create, add or remove materials, and subscribers can listen for each of those
 * changes and for palette swaps.
 */
using Battlehub.ProBuilderIntegration;
using System;
using UnityEngine;
using Battlehub.RTCommon;

namespace Battlehub.RTBuilder
{
    public interface IMaterialPaletteManager
    {
        event Action<Material> MaterialCreated;
        event Action<Material> MaterialAdded;
        event Action<Material> MaterialRemoved;
        event Action<MaterialPalette> PaletteChanged;
        bool IsReady { get; }
        MaterialPalette Palette { get; }
        void CreateMaterial();
        /// <summary>
        /// When the flag is omitted it defaults to false.
        /// </summary>
        void AddMaterial(Material material, bool setUniqueName = false);
        void RemoveMaterial(Material material);
    }

}
