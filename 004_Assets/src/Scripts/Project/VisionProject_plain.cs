/*
 * Plain data holder for a project's top-level sections: info, author, version, canvas groups,
 * template, display settings, sky, sun light, playables and editor view state.
 */
using System.Collections.Generic;
using Vision.Module;

public class VisionProject_plain
{
    /// <summary>
    /// Sets six sections to new empty objects; Data, SkyBox, Sunlight and EditorModule stay null
    /// until assigned.
    /// </summary>
    public VisionProject_plain()
    {
        ProjectInfo = new VisionProjectInfo();
        Author = new VisionAuthor();
        Version = new VisionVersionControl();
        Template = new VisionTemplate();
        Playbles = new List<VisionPlayable>();
        DisplaySetting = new VisionDisplaySetting();
    }

    public VisionProject_plain(VisionProject p)
    {
    }

    public VisionProjectInfo ProjectInfo { get; set; }

    public VisionAuthor Author { get; set; }

    public VisionVersionControl Version { get; set; }

    public VisionGroup[] Data { get; set; }

    public VisionTemplate Template { get; set; }

    public VisionDisplaySetting DisplaySetting { get; set; }

    public SkyboxInfo SkyBox { get; set; }

    public VisionLight Sunlight { get; set; }

    public List<VisionPlayable> Playbles { get; set; }

    public VisionModuleEditor EditorModule { get; set; }
}
