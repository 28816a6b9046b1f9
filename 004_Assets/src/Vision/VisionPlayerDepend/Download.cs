/*
 * Defines download task states and a read-only view of a task's URL, state, progress and done
 * flag, with a settable finish callback.
 */
using System;

internal enum DownloadTaskState
{
	None = -1,
	GetReady = 0,
	Downloading = 1,
	Finished = 2,
	Failure = 3,
	Cancel = 4
}

internal interface IDownloadTaskDetail
{
	string url { get; }
	DownloadTaskState State { get; }
	float progress { get; }
	bool isDone { get; }
	Action OnFinished { get; set; }
}
