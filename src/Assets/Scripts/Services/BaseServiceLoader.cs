/*
 * Holds services in a dictionary keyed by Type and fills it once from Start through the subclass's
 * CreateServices. AddService registers a service and runs InitService on those that ask for it,
 * and OnDestroy runs DestroyService on those that ask for teardown. The created flag is static and
 * shared by every loader instance.
 */
using System;
using System.Collections.Generic;
using Utils;
using QuameVio.ServerService;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.ServerService
{
    /// <summary>
    /// Base service loader where all services will be created and deleted.
    /// </summary>
    public abstract class BaseServiceLoader : MBSingleton<BaseServiceLoader>, IServiceLoader {
        static bool m_didServicesGetCreated = false;

        Dictionary<Type, IService> m_services = new Dictionary<Type, IService>();

        public void AddService(Type key, IService service) {
            // Dictionary.Add throws on a repeated key, so each Type can be registered only once.
            m_services.Add(key, service);
            if (service is IAutoInitService) {
                (service as IAutoInitService).InitService();
            }
        }

        /// <summary>
        /// Looks up the exact Type given, not the types a service implements. A missing key logs an
        /// error and returns null, and a stored object that is not a T also yields null through the
        /// as cast.
        /// </summary>
        public T GetService<T>() where T : class {
            if (m_services.ContainsKey(typeof(T))) {
                return m_services[typeof(T)] as T;
            }
            Debug.LogError ("Cound not find service with type - " + typeof(T));
            return null;
        }

        public bool ServiceExists<T>() where T : class {
            if (m_services.ContainsKey(typeof(T))) {
                return true;
            }
            return false;
        }

        public bool DidServicesGetCreated {
            get { return m_didServicesGetCreated; }
            private set { m_didServicesGetCreated = value; }
        }

        public T GetAs<T> () where T : class, IServiceLoader {
            // Casts this loader to a subclass or interface, logging an error and returning null
            // when it is not one.
            T castedToReturn = this as T;
            if (castedToReturn == null){
                Debug.LogError ("GetAs<> has failed.");
            }
            return castedToReturn;
        }

        void Start() {
            // Runs CreateServices only if no loader has done so yet; nothing in this class clears
            // the flag, so a later instance skips creation.
            if (!DidServicesGetCreated) {
                CreateServices();
                DidServicesGetCreated = true;
            }
        }

        void OnDestroy() {
            if (DidServicesGetCreated) {
                if (m_services != null && m_services.Count > 0) {
                    foreach (var service in m_services.Values) {
                        if (service != null) {
                            if (service is IAutoDestroyService) {
                                ((IAutoDestroyService)service).DestroyService();
                            }
                        }
                    }
                }
            }
        }

        protected abstract void CreateServices();
    }
}
