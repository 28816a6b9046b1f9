/*
 * Exception whose message names the managed bundle that was not found.
 */
using System;

/// <summary>
/// 托管的资源包不存在
/// </summary>
public class ManagedBundleNotExistException : Exception
{
    public ManagedBundleNotExistException(string bundleName) : base("managed bundle does not exist: " + bundleName) { }
}
