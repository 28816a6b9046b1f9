/// <summary>
/// Builds one command-line argument string from four settable paths, each quoted, falling back to
/// Temp-based defaults when a path is left unset.
/// </summary>
public class AudioMixCommand
{

    public string WorkSpace { get; set; } = "Temp";
    public string ConfigFile { get; set; } = "Temp\\audiocfg";
    public string TmpDir { get; set; } = "~vision_temp_audiomx";
    public string OutputFile { get; set; } = "Temp\\mxaudio.wav";

    public override string ToString()
    {
        // Each value goes between literal double quotes, so paths containing spaces stay single
        // arguments; a value that itself contains a quote is not escaped.
        string AAA = $@"--ws=""{WorkSpace}"" --txt=""{ConfigFile}"" --fwid=""{TmpDir}"" --af=""{OutputFile}""";
        return AAA;
    }

}
