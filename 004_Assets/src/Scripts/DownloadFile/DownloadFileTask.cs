/*
 * Downloads one URL to a local file. Start runs a coroutine that sends the request at the end of
 * the frame. On completion the result replaces the target file or an error message box is shown,
 * and onComplete runs either way. Kill and Dispose abort the request.
 */
using CalraRio.Unity;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadFileTask:IDisposable
{
	protected readonly string url;
	public string Url => this.url;
	private UnityWebRequestAsyncOperation ao;
	private Action<AsyncOperation> onComplete;

	public bool complete => this.ao?.isDone ?? false;
	public float progress => ao == null ? 0f : ao.progress;
	public string FileName { get; private set; }

	private UnityWebRequest request;

	public DownloadFileTask(string _url, Action<AsyncOperation> _onComplete, string saveName)
	{
		this.url = _url;
		this.onComplete = _onComplete;
		this.FileName = saveName;
	}

	public void Start()
	{
		CoroutineHelper.Run(download());
	}

	public void Kill()
	{
		request?.Abort();
		request?.Dispose();
		this.request = null;
	}

	IEnumerator download()
	{
		yield return new WaitForEndOfFrame();
		request = new UnityWebRequest(this.Url);
		// The response is written to a '.temp' file beside the target, after clearing any stale
		// one, so a partial download is not left under the final name.
		var tmp = new FileInfo(FileName + ".temp");
		if (tmp.Exists) tmp.Delete();
		request.downloadHandler = new DownloadHandlerFile(tmp.FullName);
		this.ao = request.SendWebRequest();
		ao.completed += Ao_completed;
		yield return ao;
	}

	private void Ao_completed(AsyncOperation obj)
	{
		// The old target is deleted before the result is checked, so a failed download leaves no
		// file at FileName. The temp file is moved only when the request still exists and recorded
		// no error.
		if (File.Exists(FileName))
			File.Delete(FileName);
		if (File.Exists(FileName + ".temp") && request != null && string.IsNullOrEmpty(request.error))
			File.Move(FileName + ".temp", FileName);
		else
		{
			CalraRio.Win32.MessageBox.ShowTopMost(FileName + ".数据 未被找到，下载的内容可能已经丢失，请反馈错误给开发人员");
			Debug.LogErrorFormat("(-01)Error download {0} to {1}", this.url, FileName);
		}
		this.onComplete?.Invoke(obj);
	}

	public void Dispose()
	{
		Kill();

	}
}
