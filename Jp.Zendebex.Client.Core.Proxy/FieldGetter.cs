/*
 * Reads a public field by reflection and casts it to ReturnType. Create and the static Get build a
 * getter with no bound target, so the parameterless Get reads a static field, while Get(object)
 * reads the same field from the instance it is given.
 */
using System;
using System.Reflection;

namespace Jp.Zendebex.Client.Core.Proxy {
    
    internal class FieldGetter<ReturnType> {
        private object _instance;
        private FieldInfo _field;
        
        private FieldGetter(object instance, FieldInfo field) {
            _instance = instance;
            _field = field;
        }
        
        internal ReturnType Get() {
            return (ReturnType)_field.GetValue(_instance);
        }
        
        internal ReturnType Get(object instance) {
            return (ReturnType)_field.GetValue(instance);
        }
        
        internal static FieldGetter<ReturnType> Create(Type type, string name) {
            return new FieldGetter<ReturnType>(null, type.GetField(name));
        }
        
        internal static ReturnType Get(Type type, string name) {
            return FieldGetter<ReturnType>.Create(type, name).Get();
        }
    }
}
