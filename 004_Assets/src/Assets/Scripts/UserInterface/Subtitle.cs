/*
 * SubtitleBase is a screen scene object whose Text setter pushes a string to every UGUI Text and
 * TextMeshPro text beneath it. SubtitleSceneObject2D and SubtitleTimeline give it a 2D scene
 * object and a zero-length timeline entry, each created once and then reused. Subtitle only wraps
 * a SubtitleBase reference.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Subtitle
{
	public SubtitleBase subtitle;
}

public class SubtitleBase:SceneObjectScreen
{
	private action_s sets;
	private string current = string.Empty;
	SubtitleSceneObject2D SubtitleObject;
	public string Text { get { return current; }
		set
		{
			// Child text components are gathered on the first set only and captured by the lambda,
			// so texts added later are not updated.
			if (sets == null)
			{
				Text[] txts = GetComponentsInChildren<Text>();
				TMP_Text[] tmps = GetComponentsInChildren<TMPro.TMP_Text>();
				sets = (s) => {
					current = s;
					for (int i = 0; i < txts.Length; i++)
					{
						txts[i].text = s;
					}
					for (int i = 0; i < tmps.Length; i++)
					{
						tmps[i].text = s;
					}
				};
			}

			sets(value);
		}
	}

	protected override SceneObject2D Create2DObjs()
	{
		Debug.Log(" recreate");
		// Reuses one 2D object across calls and re-links it to this subtitle each time.
		if (SubtitleObject == null)
		{
			SubtitleObject = new SubtitleSceneObject2D();
		}
		SubtitleObject.Subtitle = this;
		return SubtitleObject;
	}
}

public class SubtitleSceneObject2D : SceneObject2D
{
	public SubtitleBase Subtitle { get; set; }

	SubtitleTimeline Timeline;
	public override ITimeline GetTimelineObject()
	{
		if (Timeline == null)
		{
			Timeline = new SubtitleTimeline();
		}
		return Timeline;
	}
}

public class SubtitleTimeline : ITimeline
{
	public string Name { get; set; }
	public int Index { get; set; }
	public float Length => 0;

    public void AnimateDetail(float time)
    {
	}

    public void AnimateQuick(float time)
    {
    }

    public ITimelineField[] Fields { get; set; }

    public int GUIHeight => 26;

    public string Type => "SceneObject_Subtitle";

    public Sprite GetLogoSprite()
    {
       return null;
    }

    public void Rebuild(int sample)
    {
    }
}
