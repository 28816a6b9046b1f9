/*
 * Declares an empty AsyncOperation subclass marked Obsolete with error set to true, so any
 * reference to it stops compilation.
 */
using UnityEngine;
[System.Obsolete("赞不实现，等AO开放接口",true)]
public class AsyncLoginOperation:AsyncOperation
{

}
