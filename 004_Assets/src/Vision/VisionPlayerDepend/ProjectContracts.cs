/*
 * Contracts for handling typed project modules and for named save steps run as coroutines. The
 * property container is at once a collection, a list and an enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using Vision.Module;

public interface IProjModuleHandle<T> where T : IProjModule
{
	void Handle(T module);
}

public interface ISaveProjectHandler
{
	string ActionName { get; }
	IEnumerator Handle(VisionProject project);
}

public interface IPropertiesContainer : ICollection<IProperty>, IList<IProperty>, IEnumerator<IProperty>
{
	ICollection<IProperty> properties { get; }
	void AddRange(IEnumerable<IProperty> collection);
	/// <summary>
	/// Returns the next property from the container.
	/// </summary>
	IProperty DrawNext();
}
