/*
 * Lazily builds one instance per type argument through that type's non-public parameterless
 * constructor. A lock with a second null check ensures that concurrent first calls create only one
 * instance.
 */
using System;
using System.Reflection;

namespace GalneTor
{    
    public class Singleton<T> where T : class
    {
        /// <summary>
        /// Marked volatile so that a thread skipping the lock sees the fully assigned instance.
        /// </summary>
        private static volatile T _instance;
        private static object _lock = new object();

        /// <summary>
        /// 单例的获得封装
        /// 注意：子类的构造函数必须是私有的，否则，这里的创建方法将会在初始化的时候
        ///       报异常，导致无法创建实例；此外，子类也不可以是静态类，因为该方式使用
        ///       到了反射方式，会在执行的时候要求创建一个指定类型的对象。
        /// 用法说明：例如要创建一个SceneName类的单例对象
        ///       var inst = Singleton<SceneName>.GetInstance()
        /// </summary>
        public static T GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance != null)
                    {
                        return _instance;
                    }
                    ConstructorInfo ci = null;
                    Type type = typeof(T);
                    try
                    {
                        ci = typeof(T).GetConstructor(
                            BindingFlags.Instance | BindingFlags.NonPublic, 
                            null, 
                            new Type[0],
                            null);
                    }
                    catch (Exception)
                    {
                        throw new InvalidOperationException(string.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", type.Name));
                    }

                    // Throws when there is no non-public parameterless constructor, or when the
                    // one found is internal; a type with only a public constructor therefore fails
                    // here.
                    if (null == ci || ci.IsAssembly)
                    {
                        throw new InvalidOperationException(string.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", type.Name));
                    }

                    // Runs only under the lock, once per closed type.
                    _instance = (T)ci.Invoke(null);
                }
            }
            return _instance;
        }

    }
}
