/*
 * Abstract preset model whose subclasses must supply a read-only PresetName.
 */
namespace TMPro
{
    public abstract class TMPro_FontStylePresetModel : TMPro_ShaderPropertiesModel
    {
        public abstract string PresetName { get; }
    }
}
