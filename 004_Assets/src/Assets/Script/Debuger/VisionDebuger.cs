/*
 * Static progress-report hooks taking a progress value with a log message, plus open and close
 * calls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ProcessDebuger
{
	public static void Log(float process, string log) {
	}

	public static void Close() {
	}

	public static void Open() {
	}
}
