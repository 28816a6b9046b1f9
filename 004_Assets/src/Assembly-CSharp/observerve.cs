/*
 * Saves an editor scene into a VisionProject and an Ionic zip archive, and restores it again. The
 * ISaveProjectHandler classes are coroutines. SaveProjectHandlerFlush rebuilds project.Data, the
 * playables and the camera view from live scene objects. The font, image and multimedia handlers
 * read project.Data, so they depend on that handler having run first. PlayerBuilder does the
 * reverse: it rebuilds canvases, items, playables and the ground from a project. The file also
 * holds item model types, an AssetBundle wrapper, an int-keyed table that fills missing keys on
 * read, an about panel and compile event types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using com.unity.localize;
using CalraRio.Unity;
using Ionic.Zip;
using Vision.Editor;
using Vision.Manager;
using Vision.Manager.Compile;
using Vision.Module;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Captures the current scene state into the project, yielding once per frame step so that a large
/// scene is spread over many frames.
/// </summary>
public class SaveProjectHandlerFlush : ISaveProjectHandler
{
	public string ActionName { get; } = "更新资源列表";
	public IEnumerator Handle(VisionProject project)
	{
		// Sorts the list from CanvasDataActives in place, so each group's Index below follows
		// display order.
		List<MonoVisionCanvas> ENAData = VisionApp.Editor.Data.CanvasDataActives;
		ENAData.Sort(new VisionEditor.SortMonoVisionCanvasByDisplayIndex());
		yield return new WaitForEndOfFrame(); 
		List<MonoVisionCanvas> lst = ENAData;
		// One VisionGroup per active canvas. Index is 1-based, so with three canvases the groups
		// get Index 1, 2 and 3.
		VisionGroup[] dats = new VisionGroup[lst.Count];
		for (int i = 0; i < dats.Length; i++)
		{
			yield return new WaitForEndOfFrame(); 
			// The canvas is flushed before its canvas item and observation point are read, so both
			// are taken after the flush.
			lst[i].Flush();
			
			dats[i] = new VisionGroup
			{
				Canvas = lst[i].GetCanvasItem(),
				Images = new List<VisionImage>(),
				Texts = new List<VisionText>(),
				Shapes = new List<VisionShape>(),
				Videos = new List<VisionVideo>(),
				Index = i + 1,
				ObservationPoint = lst[i].GetObservationPoint(),
			};
			// With Unity's default, GetComponentsInChildren also searches the canvas object itself
			// but skips inactive children, so items on inactive objects are not saved.
			MonoVisionText[] alltxts = lst[i].GetComponentsInChildren<MonoVisionText>();
			MonoVisionImage[] allimgs = lst[i].GetComponentsInChildren<MonoVisionImage>();
			MonoVisionSVG[] allshapes = lst[i].GetComponentsInChildren<MonoVisionSVG>();
			MonoVisionVideo[] allVideos = lst[i].GetComponentsInChildren<MonoVisionVideo>();
			for (int j = 0; j < alltxts.Length; j++)
			{
				yield return new WaitForEndOfFrame();
				// Each component is flushed before its data object is added to the group, so the
				// group holds values taken after the flush.
				alltxts[j].Flush(); 
				dats[i].Add(alltxts[j].Text);
			}

			for (int j = 0; j < allimgs.Length; j++)
			{
				yield return new WaitForEndOfFrame();
				allimgs[j].Flush(); 
				dats[i].Add(allimgs[j].Image);
			}

			for (int j = 0; j < allshapes.Length; j++)
			{
				yield return new WaitForEndOfFrame();
				allshapes[j].Flush(); 
				dats[i].Add(allshapes[j].Shape);
			}

			for (int j = 0; j < allVideos.Length; j++)
			{
				yield return new WaitForEndOfFrame();
				allVideos[j].Flush();
				dats[i].Add(allVideos[j].Video);
			}
		}
		// Replaces any previous group array as a whole.
		project.Data = dats;
		
		// Creates a missing EditorModule or viewInfo, so the camera position can always be stored.
		if(project.EditorModule==null)
			project.EditorModule=new VisionModuleEditor();
		if(project.EditorModule.viewInfo==null)
			project.EditorModule.viewInfo=new ViewInfo();
		ViewInfo viewInfo = project.EditorModule.viewInfo;
		viewInfo.CameraPosition=GetMainCameraTransform.Get();
		project.EditorModule.viewInfo=viewInfo;
		
		yield return new WaitForEndOfFrame();
		// FindObjectsOfType returns only active objects in all loaded scenes. This loop has no
		// yield, so every item is flushed within one frame.
		MonoVisionItem[] miterms = UnityEngine.Object.FindObjectsOfType<MonoVisionItem>();
		for (int i = 0; i < miterms.Length; i++)
		{
			miterms[i].Flush();
		}

		// Cleared before refilling, so the list holds only playables found in this pass.
		project.Playbles.Clear();
		MonoVisionPlayable[] allmvp = UnityEngine.Object.FindObjectsOfType<MonoVisionPlayable>();
		for (int i = 0; i < allmvp.Length; i++)
		{
			yield return new WaitForEndOfFrame();
			try
			{
				allmvp[i].Flush();
				// The catch is per playable: one failing item is logged and left out while the
				// rest are still added. The thumbnail is blanked on the item that goes into the
				// list.
				var item = SerializeHelper.SerializeClone(allmvp[i].Data);
				item.ObjectInfo.Thumbnail = string.Empty;
				project.Playbles.Add(item);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}
}

/// <summary>
/// Packs the font file for every font used by a saved text into the archive, once per font name.
/// </summary>
public class SaveProjectHandlerFonts : ISaveProjectHandler
{
	public string ActionName { get; } = "SaveDependence fonts";
	public ZipFile Zip { get; }

	public SaveProjectHandlerFonts(ZipFile zip)
	{
		Zip = zip;
	}
	
	public IEnumerator Handle(VisionProject project)
	{
		List<VisionText> allTexts = new List<VisionText>();
		foreach (VisionGroup group in project.Data)
		{
			allTexts.AddRange(group.Texts);
		}
		
		yield return new WaitForEndOfFrame();  
		List<VisionFont> allfonts=new List<VisionFont>();
		foreach (VisionText txt in allTexts)
		{
			string fontName = txt.Font.FontName;
			// Texts using this one font name are skipped, and no file is packed for them.
			if("SourceHanSansCN".Equals(fontName))
			{
				continue;
			}
			// A font with no file path is logged and skipped, and saving goes on.
			string filePathByFontName = VisionApp.FontCollection.GetFilePathByFontName(fontName);
			if (string.IsNullOrEmpty(filePathByFontName))
			{
				Debug.LogError("Missing font file for "+fontName);
				continue;
			}
			// Entries are named by font name, not by source path. Font "A" becomes "A.vtf", and a
			// second text using "A" finds the entry already there and adds nothing.
			string fontFileName = fontName + ".vtf";
			if(Zip.ContainsEntry(fontFileName)==false)
			{
				Zip.AddFile(filePathByFontName).FileName=fontFileName;
			}
		}
	}
}
/// <summary>
/// Writes each distinct image used by the groups into the archive as raw bytes, with entries named
/// by CRC.
/// </summary>
public class SaveProjectHandlerImageDependence : ISaveProjectHandler
{
	private ZipFile zip;
	private VisionAsyncLogHandler log;

	public string ActionName { get; } = "打包图像依赖";

	public SaveProjectHandlerImageDependence(ZipFile zip,VisionAsyncLogHandler log)
	{
		this.zip = zip;
		this.log = log;
	}

	public IEnumerator Handle(VisionProject project)
	{
		List<string> allImage = new List<string>();
		// Collects distinct CRCs across all groups. The same image used on two canvases is packed
		// once.
		for (int i = 0; i < project.Data.Length; i++)
		{
			var ite = project.Data[i].Images;
			for (int j = 0; j < ite.Count; j++)
			{
				if (!allImage.Contains(ite[j].ImageCRC))
				{
					allImage.Add(ite[j].ImageCRC);
				}
			}

			yield return new WaitForEndOfFrame();
		}

		int index = 0;
		List<string> missingIamges = new List<string>();
		foreach (string imageCrc in allImage)
		{
			int index1 = index;
			index = index1 + 1;
			if (VisionApp.assets.TryGetImageAsset(imageCrc, out VisionManager.Assets.Image.ImageAsset image))
			{
				// An image with CRC "abc" is stored under "abc.img".
				string longpath = String.Format("{0}{1}", image.CRC, ".img");
				byte[] raw = image.Data;
				try
				{
					// Stored bytes are preferred. Otherwise they are decoded from base64.
					// Convert.FromBase64String throws on null or malformed text, and the catch
					// turns that into null, so such an image is logged instead of stopping the
					// save.
					if (raw == null)
						raw = Convert.FromBase64String(image.B64Data);
				}
				catch
				{
					raw = null;
				}

				if (raw != null)
					zip.AddEntry(longpath, raw);
				else
				{
					log.Error(String.Format("CRC='{0}' missing raw data,could not ex as compression data.", image.CRC));
					missingIamges.Add(imageCrc);
				}
			}
			else
			{
				// A CRC with no asset registered is logged and the loop moves on to the next
				// image.
				missingIamges.Add(imageCrc);
				log.Error("c_AsyncSaveProject missing image assets , crc =" + imageCrc);
			}

			yield return new WaitForEndOfFrame();
		}
	}
}
/// <summary>
/// Copies the ground file into the archive if it exists. The path is relative to the working
/// directory, and it is the same file RestoreGroundAsync loads as an asset bundle.
/// </summary>
public class SaveProjectHandlerModule : ISaveProjectHandler
{
	public string ActionName { get; } = "打包模组";

	private ZipFile zip;

	public SaveProjectHandlerModule(ZipFile zip)
	{
		this.zip = zip;
	}
	
	public IEnumerator Handle(VisionProject project)
	{
		if(File.Exists(".fsv~/____ground"))
		{
			// AddFile keeps the source path as the entry name by default, so the entry is renamed
			// to the bare file name.
			zip.AddFile(".fsv~/____ground").FileName = "____ground";
		}
		yield return new WaitForEndOfFrame();
	}
}

/// <summary>
/// Packs each distinct video file used by the groups, with each entry named by its media name.
/// </summary>
public class SaveProjectHandlerMultiMedia : ISaveProjectHandler
{
	private ZipFile zip;
	private VisionAsyncLogHandler log;

	public string ActionName { get; } = "SaveProjectHandlerMultiMedia";

	public SaveProjectHandlerMultiMedia(ZipFile zip,VisionAsyncLogHandler log)
	{
		this.zip = zip;
		this.log = log;
	}

	public IEnumerator Handle(VisionProject project)
	{
		yield return new WaitForEndOfFrame();
		List<string> allVideo = new List<string>();
		for (int i = 0; i < project.Data.Length; i++)
		{
			var ite = project.Data[i].Videos;
			for (int j = 0; j < ite.Count; j++)
			{
				// Duplicate media names collapse into one entry, because the zip keys entries by
				// name.
				if (!allVideo.Contains(ite[j].mediaName))
					allVideo.Add(ite[j].mediaName);
			}
			yield return new WaitForEndOfFrame();
		}
		

		for (int i = 0; i < allVideo.Count; i++)
		{
			string mediaName = allVideo[i];
			string url = MediaManager.GetMediaURL(mediaName);
			// FileInfo.FullName resolves a relative URL against the current directory before the
			// existence check.
			string fullName = new FileInfo(url).FullName;
			if (File.Exists(fullName))
			{
				// The file is handed to the archive as an open read stream.
				zip.AddEntry(mediaName, File.OpenRead(fullName));
			}
			else
			{
				log.Error(String.Format("media='{0}' missing raw data,could not ex as compression data.", url));
			}

			yield return new WaitForEndOfFrame();
		}
	}
}
/// <summary>
/// Same pattern as SaveProjectHandlerModule, for the skybox file.
/// </summary>
public class SaveProjectHandlerSkybox : ISaveProjectHandler
{
	public string ActionName { get; } = "打包天空盒子";
	private ZipFile zip;

	public SaveProjectHandlerSkybox(ZipFile zip)
	{
		this.zip = zip;
	}
	public IEnumerator Handle(VisionProject project)
	{
		if(File.Exists(".fsv~/____skybox"))
		{
			zip.AddFile(".fsv~/____skybox").FileName = "____skybox";
		}
		yield return new WaitForEndOfFrame();
	}
}

/// <summary>
/// Wraps an AssetBundle. The constructor is private, so instances only come from CraeteFromFile.
/// </summary>
public class vBundle : IDisposable
{
	private AssetBundle bundle;
	private vBundle(AssetBundle bundle)
	{
		this.bundle = bundle;
	}

	public void Dispose()
	{
		// Unload(false) frees the bundle but keeps assets already loaded from it alive in the
		// scene.
		bundle?.Unload(false);
	}


	public bool Contains(string name)
	{
		// Unity's Object bool check is false both for null and for a bundle that was already
		// unloaded or destroyed.
		if (!bundle)
		{
			return false;
		}
		return bundle.Contains(name);
	}
	public string[] GetAllAssetNames()
	{
		return bundle?.GetAllAssetNames();
	}
	public string[] GetAllScenePaths()
	{
		return bundle?.GetAllScenePaths();
	}
	public UnityEngine.Object[] LoadAllAssets(Type type)
	{
		return bundle?.LoadAllAssets(type);
	}
	public UnityEngine.Object[] LoadAllAssets()
	{
		return bundle?.LoadAllAssets();
	}
	public T[] LoadAllAssets<T>()
		where T : UnityEngine.Object
	{
		return bundle.LoadAllAssets<T>();
	}
	public AssetBundleRequest LoadAllAssetsAsync(Type type)
	{
		return bundle?.LoadAllAssetsAsync(type);
	}
	public AssetBundleRequest LoadAllAssetsAsync<T>()
	{
		return bundle?.LoadAllAssetsAsync<T>();
	}
	public AssetBundleRequest LoadAllAssetsAsync()
	{
		return bundle?.LoadAllAssetsAsync();
	}
	public T LoadAsset<T>(string name)
		where T : UnityEngine.Object
	{
		return bundle.LoadAsset<T>(name);
	}
	public UnityEngine.Object LoadAsset(string name)
	{
		return bundle.LoadAsset(name);
	}
	public UnityEngine.Object LoadAsset(string name, Type type)
	{
		return bundle?.LoadAsset(name, type);
	}
	public AssetBundleRequest LoadAssetAsync(string name, Type type)
	{
		return bundle?.LoadAssetAsync(name, type);
	}
	public AssetBundleRequest LoadAssetAsync<T>(string name)
	{
		return bundle?.LoadAssetAsync<T>(name);
	}
	public AssetBundleRequest LoadAssetAsync(string name)
	{
		return bundle?.LoadAssetAsync(name);
	}

	public UnityEngine.Object[] LoadAssetWithSubAssets(string name, Type type)
	{
		return bundle?.LoadAssetWithSubAssets(name,type);
	}
	public T[] LoadAssetWithSubAssets<T>(string name)
		where T: UnityEngine.Object
	{
		return bundle?.LoadAssetWithSubAssets<T>(name);
	}

	public UnityEngine.Object[] LoadAssetWithSubAssets(string name)
	{
		return bundle?.LoadAssetWithSubAssets(name);
	}
	public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type)
	{
		return bundle?.LoadAssetWithSubAssetsAsync(name, type);
	}
	public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name)
	{
		return bundle?.LoadAssetWithSubAssetsAsync(name);
	}
	public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name)
	{
		return bundle?.LoadAssetWithSubAssetsAsync(name);
	}

	/// <summary>
	/// True for any non-null wrapper, even one whose inner bundle failed to load.
	/// </summary>
	public static implicit operator bool(vBundle bundle)
	{
		return bundle != null;
	}

	/// <summary>
	/// Returns null when the file does not exist. Otherwise it loads synchronously from the full
	/// path. Unity's LoadFromFile gives null on a load failure, and the wrapper then holds null.
	/// </summary>
	public static vBundle CraeteFromFile(string fileName)
	{
		FileInfo fi = new FileInfo(fileName);
		if (!fi.Exists)
		{
			return null;
		}
		else
		{
			return new vBundle(AssetBundle.LoadFromFile(fi.FullName));
		}
	}
}

public class VisionLight : VisionItem
{
	public LightData light { get; set; }

	/// <summary>
	/// A new light starts at the origin, rotated (50, -30, 0), at unit scale.
	/// </summary>
	public VisionLight()
	{
		GenerateUid("light_");
		light = new LightData();
		location = new TransformData
		{
			Position = Vector3.zero,
			EulerAngles = new Vector3(50f, -30f, 0f),
			Scale = Vector3.one
		};
	}

	/// <summary>
	/// The clone is built through the constructor, so GenerateUid runs for it rather than copying
	/// this light's id.
	/// </summary>
	public VisionLight Clone()
	{
		return new VisionLight
		{
			light = this.light.Clone(),
			GroupIndex = this.GroupIndex,
			HierarchyIndex = this.HierarchyIndex,
			location = this.location,
			Size = this.Size
		};
	}
}
public class VisionPlayable : VisionItem
{
	public AssetInfo ObjectInfo { get; set; }

	public VisionPlayable()
	{
		GenerateUid("3dobj_");
	}
}
public class VisionShape : VisionItem
{
	/// <summary>
	/// Size is stored in svgModule rather than in the base item. Setting (200, 100, 5) stores width
	/// 200 and height 100, drops z, and reads back as (200, 100, 0).
	/// </summary>
	public override Vector3 Size
	{
		get
		{
			return this.GetSize();
		}
		set
		{
			this.SetSize(value);
		}
	}

	private void SetSize(Vector3 value)
	{
		// The setter writes only when svgModule tests true. The getter reads svgModule without
		// that check.
		if (svgModule)
		{
			svgModule.Width = value.x;
			svgModule.Height = value.y;
		}
	}

	private Vector3 GetSize()
	{
		return new Vector2(svgModule.Width, svgModule.Height);
	}

	public VisionShape()
	{
		GenerateUid("svgShape_");
	}

	public VisionShape(SVGModule shape)
	{
		GenerateUid("svgshape_");
		svgModule = shape;
	}

	public VisionShape(SVGShape shape, string type, string config = "")
	{
		GenerateUid("svgshape_");
		svgModule = new SVGModule
		{
			Height = shape.height,
			Width = shape.width,
			Style = shape.Style,
			Config = config,
			Type = type
		};
	}

	public SVGModule svgModule { get; set; }

	internal void Flush()
	{
		svgModule.Width = Size.x;
		svgModule.Height = Size.y;
	}
}

public class VisionVideo : VisionItem
{
	/// <summary>
	/// A 2D view of Size. Setting converts to a Vector3 with z = 0, and getting drops z.
	/// </summary>
	public Vector2 SizeDelta
	{
		get
		{
			return Size;
		}
		set
		{
			Size = value;
		}
	}

	public string mediaName { get; set; }
	public bool AutoPlay { get; set; }
	/// <summary>
	/// 播放的时候禁音
	/// </summary>
	public bool MuteAudio { get; set; }

	public VisionVideo.VisionVideoSource Source { get; set; }

	/// <summary>
	/// Default playback volume for new videos.
	/// </summary>
	public float volume = 0.7f;

	public VisionVideo()
	{
		Source = new VisionVideoSource();
		GenerateUid("video_");
	}

	public class VisionVideoSource
	{
		public int width { get; set; }
		public int height{ get; set; }
		public float fps{ get; set; }
		public float duration{ get; set; }
	}
}

public class AnimationCurveData : MonoBehaviour
{
	public AnimationCurve AnimationCurve;
}

/// <summary>
/// Shows the current project's author details and resizes its container to fit the description.
/// </summary>
public class AuthorAboutPanel : VisionPanel<AuthorAboutPanel>
{
	[SerializeField] private Text author, Website, Email, Description;
	[SerializeField] private RectTransform containner;
	[SerializeField] private Button Close;
	protected override void Start()
	{
		StartCoroutine(WaitProjectAndInitializeAurhorInfo());
		Close?.onClick.AddListener(SetOff);
	}
	private IEnumerator WaitProjectAndInitializeAurhorInfo()
	{
		// The first frame is skipped. Then it waits frame by frame until a current project exists,
		// with no timeout.
		yield return null;
		while (ProjectManagerUtility.Current == null)
		{
			yield return new WaitForEndOfFrame();
		}

		VisionProject vp = ProjectManagerUtility.Current;
		author.text = vp.Author.Name;
		Website.text = vp.Author.WebSite;
		Email.text = vp.Author.Email;
		Description.text = vp.Author.Description;
		// Two frames pass after the texts are set, so the description's size has been updated
		// before its height is copied to the container.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Vector2 size = containner.sizeDelta;
		size.y = Description.rectTransform.sizeDelta.y;
		containner.sizeDelta = size;
		containner.anchoredPosition = Vector2.zero;
	}
}
/// <summary>
/// Int-keyed dictionary that creates a new TValue for any key it is asked for.
/// </summary>
public class LuaTable<TValue> : IDictionary<int, TValue> where TValue : new()
{
	private Dictionary<int, TValue> data = new Dictionary<int, TValue>();
	
	public TValue this[int key]
	{
		get
		{
			// Reading a missing key inserts a new TValue. On an empty table, reading t[3] leaves
			// Count at 1.
			if (!ContainsKey(key))
			{
				data.Add(key, new TValue());
			}
			return data[key];
		}
		set
		{
			// The pre-insert is then overwritten, so the setter has the same effect as data[key] =
			// value.
			if (!ContainsKey(key))
			{
				data.Add(key, new TValue());
			}
			data[key] = value;
		}
	}

	public ICollection<int> Keys
	{
		get { return data.Keys; }
	}

	public ICollection<TValue> Values
	{
		get { return data.Values; }
	}

	public int Count
	{
		get { return data.Count; }
	}

	public bool IsReadOnly
	{
		get
		{
			return false;
		}
	}

	public void Add(int key, TValue value)
	{
		data.Add(key, value);
	}

	public void Add(KeyValuePair<int, TValue> item)
	{
		Add(item.Key, item.Value);
	}

	public void Clear()
	{
		data.Clear();
	}

	/// <summary>
	/// Matches on both key and stored value, compared with Equals.
	/// </summary>
	public bool Contains(KeyValuePair<int, TValue> item)
	{
		if (data.ContainsKey(item.Key))
		{
			return data[item.Key].Equals(item.Value);
		}
		return false;
	}

	public bool ContainsKey(int key)
	{
		return data.ContainsKey(key);
	}

	public void CopyTo(KeyValuePair<int, TValue>[] array, int arrayIndex = 0)
	{
		throw new Exception();
	}

	public IEnumerator<KeyValuePair<int, TValue>> GetEnumerator()
	{
		return data.GetEnumerator();
	}

	public bool Remove(int key)
	{
		return data.Remove(key);
	}

	/// <summary>
	/// Removes by key alone, whatever value the pair carries.
	/// </summary>
	public bool Remove(KeyValuePair<int, TValue> item)
	{
		return data.Remove(item.Key);
	}

	public bool TryGetValue(int key, out TValue value)
	{
		return data.TryGetValue(key, out value);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return data.GetEnumerator();
	} 
}

/// <summary>
/// Rebuilds a saved project in the scene, routing each item type to its own builder.
/// </summary>
public class PlayerBuilder : IVisionBuilder
{
	public PlayerBuilder()
	{
		txtBuilder = new TextBuilder();
		imgBuilder = new ImageBuilder();
		videoBuilder = new VideoBuilder();
		svgBuilder = new ShapeBuilder();
	}

	/// <summary>
	/// 异步恢复目录
	/// </summary>
	public void AsyncRestoreVisionProject(VisionProject project, Action<bool, string> onfinished, Action<float, string> logHandle)
	{
		CoroutineHelper.Run(AsyncRestoreProject(project, onfinished, logHandle));
	}

	/// <summary>
	/// Order: the ground load is queued, every playable is restored, then one canvas at a time with
	/// its items. The callback reports (true, "0") on both exits. SetCanvasDatasDirty is called
	/// only when there was group data.
	/// </summary>
	private IEnumerator AsyncRestoreProject(VisionProject project, Action<bool, string> onfinished, Action<float, string> logHandle)
	{
		yield return new WaitForEndOfFrame();
		RestoreGroud();
		//还原3d物件
		foreach (VisionPlayable visionPlayable in project.Playbles)
		{
			RestorePlayable(visionPlayable);
		}

		if (project.Data == null || project.Data.Length == 0)
		{
			logHandle(1, $"完成实例化");
			onfinished(true, "0");
			yield break;
		}
		
		for (int i = 0; i < project.Data.Length; i++)
		{
			MonoVisionCanvas parent = RestoreCanvas(project.Data[i].Canvas);
			yield return new WaitForEndOfFrame();
			yield return RestoreGroupData(project.Data[i], parent);
		}
		VisionApp.Editor.SetCanvasDatasDirty();
		logHandle(1, $"完成实例化");
		onfinished(true, "0");
	}

	private IEnumerator RestoreGroupData(VisionGroup visionGroup, MonoVisionCanvas parent)
	{
		List<VisionItem> collections = new List<VisionItem>();
		collections.AddRange(visionGroup.Images);
		collections.AddRange(visionGroup.Texts);
		collections.AddRange(visionGroup.Shapes);
		collections.AddRange(visionGroup.Videos);
		// Items of all four types are merged and sorted with the VisionItemHierarchyIndex
		// comparer, so they are created in that order rather than grouped by type.
		collections.Sort(new VisionItemHierarchyIndex());
		for (int j = 0; j < collections.Count; j++)
		{
			VisionItem item = collections[j];
			if (item is VisionText)
			{
				txtBuilder.Restore(item, parent);
			}
			else if (item is VisionImage)
			{
				imgBuilder.Restore(item, parent);
			}
			else if (item is VisionShape)
			{
				svgBuilder.Restore(item, parent);
			}
			else if (item is VisionVideo)
			{
				videoBuilder.Restore(item, parent);
			}
			else
			{
				// Items that match none of the four types are logged and skipped.
				Debug.Log("不知道如何操作:" +item);
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public ITextBuilder txtBuilder { get; }
	public IImageBuilder imgBuilder { get; }
	public IVideoBuilder videoBuilder { get; }
	public IShapeBuilder svgBuilder { get; }

	public MonoVisionPlayable BuildPlayable(VisionPlayable info)
	{
		// When the object cannot be loaded, the thumbnail is blanked on the project's own info
		// before it is logged as JSON, and null is returned.
		GameObject go = VisionHelper.GetObject(info.ObjectInfo);
		if (go == null)
		{
			info.ObjectInfo.Thumbnail = string.Empty;
			Debug.LogError("Unable to load object." + info.ToJson());
			return null;
		}

		MonoVisionPlayable target = UnityEngine.Object.Instantiate(go, VisionApp.Editor.Data.D3Root).AddComponent<MonoVisionPlayable>();
		target.SetData(info);
		return target;
	}

	public MonoVisionCanvas BuildCanvas()
	{
		// Without the launcher, a bare unparented GameObject carries the canvas. Otherwise the
		// canvas prefab is instantiated under D2Root.
		if (!ApplicationLauncher.HasRunLauncher)
			return new GameObject().AddComponent<MonoVisionCanvas>();
		return UnityEngine.Object.Instantiate(VisionResourceUtility.Prefab_Canvas, VisionApp.Editor.Data.D2Root);
	}

	public MonoVisionPlayable RestorePlayable(VisionPlayable info)
	{
		var mono = BuildPlayable(info);
		// LoadData runs only when a playable was built. Null is passed through to the caller.
		if (mono)
		{
			mono.LoadData();
		}

		return mono;
	}

	public MonoVisionCanvas RestoreCanvas(VisionCanvas canvas)
	{
		MonoVisionCanvas mono = this.BuildCanvas();
		// The canvas data is set first, then the transform is taken from its stored location.
		mono.SetVisionCanvas(canvas);
		//还原数据
		mono.transform.FromData(canvas.location);
		return mono;
	}

	//还原数据
	public void RestoreGroud()
	{
		// Queued with PushCoroutine and not yielded on, so AsyncRestoreProject goes on without
		// waiting for the ground.
		CoroutineHelper.PushCoroutine(RestoreGroundAsync());
	}
	private IEnumerator RestoreGroundAsync()
	{
		if (File.Exists(".fsv~/____ground"))
		{
			// Loads the bundle saved by SaveProjectHandlerModule. Whatever assetBundle the request
			// yields is handed to the ground handler.
			AssetBundleCreateRequest bundlereq = AssetBundle.LoadFromFileAsync(".fsv~/____ground");
			yield return bundlereq;
			VisionGroundHandler.SetGroundWithBundle(bundlereq.assetBundle);
		}
	}
}
public class VisionBundleUtil
{
	/// <summary>
	/// Returns null when LocalResourceManager has no file for the name, or when that file does not
	/// exist.
	/// </summary>
	internal static vBundle GetvBundleByName(string packName)
	{
		if (LocalResourceManager.TryRequestFileByName(packName, out string filename))
		{
			return vBundle.CraeteFromFile(filename);
		}
		return null;
	}
}

/// <summary>
/// Both events carry a compile result and a message.
/// </summary>
public class VisionCompilerEvent : UnityEvent<VisionCompileResult, string> { }
public class VisionCompileProcessEvent : UnityEvent<VisionCompileResult, string> { }

internal class Exeoutputor : IOutputExe
{
	
	/// <summary>
	/// Reports the shown result with a fixed message through the event.
	/// </summary>
	public void AsyncOutputExe(VisionCompileProcessEvent process)
	{
		process.Invoke(VisionCompileResult.错误, "还没有");
	}

	/// <summary>
	/// Returns false with an empty error string.
	/// </summary>
	public bool OutputExe(string exeName, out string error)
	{
		error = string.Empty;
		return false;
	}

}
