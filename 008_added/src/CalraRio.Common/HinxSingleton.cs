/*
 * Creates a T on the first read of singleton and returns that instance on every later read.
 */
namespace CalraRio.Common
{
    /// <summary>
    /// 无需挂载的单例：首次访问时创建
    /// </summary>
    public class HinxSingleton<T> where T : class, new()
    {
        static T s_singleton;
        public static T singleton => s_singleton ?? (s_singleton = new T());
    }
}
