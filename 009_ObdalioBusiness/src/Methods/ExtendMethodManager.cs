/*
 * Registry that keeps at most one extension object per type name, keyed by the simple name of the
 * generic argument. Register and GetMethod must use the same type argument, because that argument
 * is the key, not the object's runtime type. Names are not qualified by namespace, so two types
 * with the same simple name share one slot.
 */
using System;
using System.Collections.Generic;

namespace Obdalio.Business.Methods
{
    /// <summary>
    /// 扩展方法管理类
    /// </summary>
    public class ExtendMethodManager
    {
        private Dictionary<string, IExtendMethod> _Methods = new Dictionary<string, IExtendMethod>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExtendMethodManager()
        {

        }

        /// <summary>
        /// 获取已注册的扩展方法实例。实例的类必须实现IExtendMethod接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetMethod<T>()
        {
            // The key is the static type argument. An object registered as its interface cannot be
            // found by asking for its concrete class, and the reverse also fails.
            string key = typeof(T).Name;
            IExtendMethod method = null;
            if (!String.IsNullOrEmpty(key))
            {
                _Methods.TryGetValue(key, out method);
            }
            // An unregistered key yields null. The cast of null throws if T is a value type.
            return (T)method;
        }

        /// <summary>
        /// 注册扩展方法类的实例。实例的类必须实现IExtendMethod接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        public void Register<T>(T method) where T : IExtendMethod
        {
            string key = typeof(T).Name;
            // A second registration under the same name replaces the first one.
            if (!String.IsNullOrEmpty(key)) _Methods[key] = method;
        }
    }
}
