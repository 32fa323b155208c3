/*
 * Wraps one loaded assembly for reflection by type name: init stores it, then instances are
 * created, fields read and methods invoked through it. init must run before any other call.
 */
using System;
using System.Reflection;

public class DLLHelper
{
    private Assembly __assembly;
    
    public DLLHelper() {
    }

    public void init(Assembly assembly) {
        __assembly = assembly;
    }

    public Object createInstance(string type) {
        return __assembly.CreateInstance(type);
    }

    /// <summary>
    /// Reads an instance field declared on the named type itself, public or not; inherited fields
    /// are not matched by these flags.
    /// </summary>
    public Object getField(Object instance, string type, string field) {
        Type instanceType = __assembly.GetType(type);
        return instanceType.InvokeMember(field,
              BindingFlags.GetField | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, instance, null);
    }

    public Object callMethod(Object instance, string type, string method, Object[] parms) {
        Type instanceType = __assembly.GetType(type);
        MethodInfo methodInfo = instanceType.GetMethod(method);
        return methodInfo.Invoke(instance, parms);
    }
}
