/*
 * Generates at run time a handler for any void event delegate type that packs the event's
 * arguments into an object array and passes it, with a bound invoker object, to a given method.
 * The delegate's Invoke signature sets both the dynamic method's parameters and the array size.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace AttachedCommandBehavior
{
    public static class EventHandlerGenerator
    {
        public static Delegate CreateDelegate(Type eventHandlerType, MethodInfo methodToInvoke, object methodInvoker)
        {
            MethodInfo handlerMethodInfo = eventHandlerType.GetMethod("Invoke");
            Type returnType = handlerMethodInfo.ReturnParameter.ParameterType;

            if (returnType != typeof(void))
            {
                throw new ApplicationException("Delegate has a return type. This only supprts event handlers that are void");
            }

            ParameterInfo[] parameters = handlerMethodInfo.GetParameters();
            // An extra leading parameter holds the invoker; for EventHandler this gives [invoker
            // type, object, EventArgs].
            Type[] parametersDefinition = new Type[parameters.Length + 1];
            parametersDefinition[0] = methodInvoker.GetType();

            for (int i = 0; i < parameters.Length; i++)
                parametersDefinition[i + 1] = parameters[i].ParameterType;

            DynamicMethod dynMethod = new DynamicMethod("", null, parametersDefinition, typeof(EventHandlerGenerator));

            ILGenerator generator = dynMethod.GetILGenerator();
            LocalBuilder locals = generator.DeclareLocal(typeof(object[]));

            // Index 0 is never filled and stays null, so for EventHandler the array is [null,
            // sender, e].
            generator.Emit(OpCodes.Ldc_I4, parameters.Length + 1);
            generator.Emit(OpCodes.Newarr, typeof(object));
            generator.Emit(OpCodes.Stloc, locals);

            for (int i = 1; i < parameters.Length + 1; i++)
            {
                generator.Emit(OpCodes.Ldloc, locals);
                generator.Emit(OpCodes.Ldc_I4, i);
                generator.Emit(OpCodes.Ldarg, i);
                generator.Emit(OpCodes.Stelem_Ref);
            }

            generator.Emit(OpCodes.Ldloc, locals);
            generator.Emit(OpCodes.Ldarg_0);
            // The method receives the array first and the invoker second; its return value is
            // popped so the handler returns nothing.
            generator.EmitCall(OpCodes.Call, methodToInvoke, null);
            generator.Emit(OpCodes.Pop);
            generator.Emit(OpCodes.Ret);

            // Closing over methodInvoker leaves a delegate with exactly the event's own
            // parameters.
            return dynMethod.CreateDelegate(eventHandlerType, methodInvoker);
        }
    }
}
