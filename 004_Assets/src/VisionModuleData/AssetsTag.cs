/// <summary>
/// Asset category tags numbered 0 to 5, with 其他 as the last.
/// </summary>
public enum AssetsTag
{
	地形 = 0,
	天空 = 1,
	石头 = 2,
	树木 = 3,
	建筑 = 4,
	其他 = 5
}
