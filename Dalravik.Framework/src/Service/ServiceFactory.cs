/*
 * Creates services: each CreateService call returns a new instance of T through Activator, so T
 * needs a public parameterless constructor. The static constructor sets up ServicePool as an empty
 * map.
 */
using System;
using System.Collections.Generic;
using Dalravik.DB.Service;

namespace Dalravik.Framework.Service {
    public class ServiceFactory {
        private static Object _syncLock = new Object();

        /// <summary>
        /// 服务池（外部容器，根据类型去存取服务）
        /// </summary>
        protected static Dictionary<Type, Type> ServicePool { get; private set; }

        static ServiceFactory() {
            ServicePool = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// 根据Service类型获取Service服务类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T CreateService<T>() where T : ServiceBase {
            return Activator.CreateInstance<T>();
        }
    }
}
