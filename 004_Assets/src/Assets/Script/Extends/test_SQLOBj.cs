/*
 * On Start, opens the SQLite file Test.d.db, reads every row of table firl into firl objects, logs
 * each one's enum value and JSON form, then logs Finished.
 */
using System.Collections.Generic;
using SQLite4Unity3d;
using UnityEngine;

public class test_SQLOBj : MonoBehaviour
{
	private enum ss
	{
		dd,
		dw,
		r,
		kk
	}

	private class firl
	{
		[PrimaryKey]
		[AutoIncrement]
		public int id { get; set; }

		public string ssr { get; set; } = "SSSSR";

		public ss Ss { get; set; } = ss.kk;
	}

	private void Start()
	{
		SQLiteConnection sQLiteConnection = new SQLiteConnection("Test.d.db");
		List<firl> array = sQLiteConnection.Query<firl>("select * from firl");
		foreach (firl firl in array)
		{
			Debug.LogFormat("{0}{1}", firl.Ss, firl.ToJson());
		}
		Debug.Log("Finished");
	}
}
