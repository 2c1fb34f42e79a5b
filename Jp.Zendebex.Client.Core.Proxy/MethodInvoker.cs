/*
 * Wraps a reflected method or property getter together with an optional target and casts each
 * result to ReturnType. Factories built from a Type, or from an assembly and class name, leave the
 * target null; factories built from an object bind that object. Invoke calls on the bound target,
 * which suits static members and bound objects, while Apply supplies the target per call, as Core
 * does for getters shared across many objects.
 */
using System;
using System.Reflection;

namespace Jp.Zendebex.Client.Core.Proxy {
    
    internal class MethodInvoker<ReturnType> {
        private object _instance;
        private MethodInfo _method;
        
        private MethodInvoker(object instance, MethodInfo method) {
            _instance = instance;
            _method = method;
        }
        
        internal ReturnType Invoke(params object[] parameters) {
            // A null bound target only works for static members; a result that does not match
            // ReturnType makes the cast throw.
            return (ReturnType)_method.Invoke(_instance, parameters);
        }
        
        internal ReturnType Apply(object instance, params object[] parameters) {
            return (ReturnType)_method.Invoke(instance, parameters);
        }
        
        internal static MethodInvoker<ReturnType> CreateMethod(Type type, string method) {
            // Lookup by name alone finds public methods only and throws if the name is overloaded;
            // the overload taking parameter types picks one.
            return new MethodInvoker<ReturnType>(null, type.GetMethod(method));
        }
        
        internal static MethodInvoker<ReturnType> CreateMethod(Type type, string method,
                params Type[] parameters) {
            return new MethodInvoker<ReturnType>(null, type.GetMethod(method, parameters));
        }
        
        internal static MethodInvoker<ReturnType> CreateMethod(Assembly assembly, string @class,
                string method) {
            return CreateMethod(assembly.GetType(@class), method);
        }
        
        internal static MethodInvoker<ReturnType> CreateMethod(Assembly assembly, string @class,
                string method, params Type[] parameters) {
            return CreateMethod(assembly.GetType(@class), method, parameters);
        }
        
        internal static MethodInvoker<ReturnType> CreateMethod(object instance,
                string method) {
            // The method is looked up on the runtime type of instance, which also becomes the
            // bound target.
            return new MethodInvoker<ReturnType>(instance,
                    instance.GetType().GetMethod(method));
        }
        
        internal static MethodInvoker<ReturnType> CreateMethod(object instance,
                string method, params Type[] parameters) {
            return new MethodInvoker<ReturnType>(instance,
                    instance.GetType().GetMethod(method, parameters));
        }
        
        internal static MethodInvoker<ReturnType> CreateGetter(Type type,
                string property) {
            // GetGetMethod returns only a public getter.
            return new MethodInvoker<ReturnType>(null,
                    type.GetProperty(property).GetGetMethod());
        }
        
        internal static MethodInvoker<ReturnType> CreateGetter(Assembly assembly,
                string @class, string property) {
            return CreateGetter(assembly.GetType(@class), property);
        }
        
        internal static MethodInvoker<ReturnType> CreateGetter(object instance,
                string property) {
            return new MethodInvoker<ReturnType>(instance,
                    instance.GetType().GetProperty(property).GetGetMethod());
        }
    }
}
