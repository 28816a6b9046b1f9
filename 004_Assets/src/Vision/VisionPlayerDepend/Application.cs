/// <summary>
/// Collects app-wide enums for run states, compile results and language tags, along with a scene
/// loader contract and a log callback.
/// </summary>
public enum ApplicationState
{
	启动 = -1,
	Nil = 0,
	TmpManage = 1,
	Edit = 2,
	Play = 3,
	MovieDirector = 4
}

public interface ISceneLoader
{
	void LoadHomePage();
	void LoadEditor();
	void LoadRTEditor();
	void LoadPreviewer();
	void LoadLoading();
}

public enum VisionCompileResult
{
	进行中 = 0,
	成功 = 1,
	失败 = 2,
	错误 = 3,
	日志 = 4
}

/// <summary>
/// The Chinese variants take 16 to 19, while the other languages sit at 0, 32 and 64.
/// </summary>
public enum XmlLanguageTag
{
	en_us = 0,
	zh_cn = 16,
	zh_hk = 17,
	zh_tw = 18,
	zh_sg = 19,
	ko_kr = 32,
	ja_jp = 64
}

public delegate void AudioMixLogHandler(string value);
