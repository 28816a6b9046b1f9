/*
 * Declares a list of IProperty items that also acts as its own enumerator.
 */
using System.Collections.Generic;

public interface IPropertiesContainer : IList<IProperty>, IEnumerator<IProperty>
{
    ICollection<IProperty> properties { get; }
    void AddRange(IEnumerable<IProperty> collection);
    IProperty DrawNext();
}
