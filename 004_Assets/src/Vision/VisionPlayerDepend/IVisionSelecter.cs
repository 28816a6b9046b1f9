/*
 * Holds one selected item and a list of items.
 */
using System.Collections.Generic;
using Vision.Module;

public interface IVisionSelecter
{
	MonoVisionItem item { get; set; }
	List<MonoVisionItem> Items { get; set; }
}
