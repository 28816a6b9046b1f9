/*
 * Runs camera view controllers. The first instance to wake becomes the shared one and registers
 * its single controller. Each Run sorts the controllers by descending Weight, skips any not in
 * control, and stops at the first whose Handle accepts the main camera.
 */
using System.Collections.Generic;
using UnityEngine;
public interface IViewContoller
{
	int Weight { get; }
	bool InCtrl();
	bool Handle(Camera cam);
}

public class ViewController : MonoBehaviour
{
	private static ViewController single;
	private List<IViewContoller> viewContollers;

	public static void Run()
	{
		single?.run();
	}

	void Awake()
	{
		if (single) return;
		single = this;
		viewContollers = new List<IViewContoller>();
		Debug.Log($"{this.name} ADD Vitural transform");
		viewContollers.Add(new ViewCtrl_TMBase());
	}
	public void run()
	{
		viewContollers.Sort((a, b) => -a.Weight.CompareTo(b.Weight));
		for (int i = 0; i < viewContollers.Count; i++)
		{
			var ite = viewContollers[i];

			if (!ite.InCtrl()) continue;

			if (ite.Handle(Camera.main)) return;

		}
	}
}
