/*
 * Handlers check a bundle name with CouldHandle, then process a zip or string file.
 */
using Ionic.Zip;

public interface IFsvBundleHandler
{
	bool CouldHandle(string bundleName);
	bool Handle(ZipFile zip, string bundleName);
}

public interface IFsvStringFileHandler
{
	bool CouldHandle(string bundleName);
	bool Handle(StringFile sf, string bundleName);
}
