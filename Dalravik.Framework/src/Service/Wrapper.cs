/*
 * Builds at runtime a sealed subclass of a given class, overriding the public virtual methods
 * declared on that class so they route through InterceptorBase.Call. CreateWrapper<T> caches one
 * generated type per base type. CreateType runs its steps in a fixed order: define the proxy type,
 * then per-method delegate types, fields, callbacks and overrides, then the constructor. Each
 * override packs its arguments into an object array and passes InterceptorBase.Call a delegate to
 * a private callback, which calls the base implementation. It then copies ref values back and
 * unboxes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalravik.Framework.Service {
    public class Wrapper {
        #region private field

        private AssemblyBuilder _assemblyBuilder;
        private TypeBuilder _proxyTypeBuilder;
        private Type _baseType;
        private TypeBuilder[] _nestedDelegateBuilders;
        private FieldBuilder[] _fieldDelegateBuilders;
        private MethodBuilder[] _callBackMethodBuilders;
        private ConstructorBuilder[] _nestedDelegateCotrs;
        /// <summary>
        /// Maps each base type to its generated proxy type, guarded by _syncLock.
        /// </summary>
        private static Dictionary<Type, Type> _WrapperTypeTable = new Dictionary<Type, Type>();
        private static Object _syncLock = new Object();

        #endregion

        #region public

        public static Type CreateWrapper<T>() where T : class {
            Type baseType = typeof(T);

            // A type that already implements IProxy is returned as it is, so wrapping a proxy does
            // not put another proxy around it.
            if (baseType.GetInterface(typeof(IProxy).Name) != null) return baseType;
            lock (_syncLock) {
                // The check and the insert happen under one lock. Two threads asking for the same
                // type therefore cannot both emit it and then collide on Add.
                if (!Wrapper._WrapperTypeTable.ContainsKey(baseType)) {
                    Wrapper wrapper = new Wrapper(baseType);
                    Type type = wrapper.CreateType();
                    Wrapper._WrapperTypeTable.Add(baseType, type);
                    return type;
                }
                return Wrapper._WrapperTypeTable[baseType];
            }
        }
        #endregion
        #region protected
        protected Wrapper(Type baseType) {
            this._baseType = baseType;
        }

        //创建类型结果的方法描述
        //1. 创建实现虚方法的代理类型，返回createdType类型实现
        //2. 为每个虚方法创建对应的委托类型，定义委托实例，方法组签名则与对应的虚方法相同
        //3. 为每个方法创建回调方法，将代理类型对应的participant虚方法进行包装，对应的是被动方法，例如：RenameCallBackHandler
        //4. 创建代理类型新的虚方法和对象初始化方法，例如：Rename 方法
        //5. 代理类型创建新的构造函数，所有的委托进行初始化


        protected Type CreateType() {
            // Order matters: GenerateConstructor reads the delegate-constructor, field and
            // callback builders that GenerateMethodDelegate fills in. The proxy type can only be
            // created once all its members are defined.
            this.CreateProxyType();
            this.GenerateFields();
            this.GenerateMethodDelegate();
            this.GenerateConstructor();

            return _proxyTypeBuilder.CreateType();
        }
        //1. 创建实现虚方法的代理类型，返回createdType类型实现
        protected void CreateProxyType() {

            //动态创建一个程序集
            AssemblyName assemblyName = new AssemblyName();
            assemblyName.Name = this._baseType.Assembly.GetName().Name + ".Proxy";
            // A new dynamic assembly is defined on each call, named after the base type's assembly
            // plus ".Proxy".
            this._assemblyBuilder = System.AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.RunAndSave);//设定程序集权限，可执行且Debug可跟踪调试
            //创建一个模块，生成Dll名称空间为被代理的类型
            String moduleName = _baseType.Namespace + ".Proxy.";
            String fileName = moduleName + "dll";
            ModuleBuilder moduleBulder = _assemblyBuilder.DefineDynamicModule(fileName, fileName, true);
            //创建继承自被代理类型的代理类型名称空间+ 类型名称； 构建父类Base类，继承与IProxy接口
            this._proxyTypeBuilder = moduleBulder.DefineType(moduleName + _baseType.Name, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Serializable, _baseType, new Type[] { typeof(IProxy) });
        }
        protected void GenerateFields() {



        }
        //3. 为每个方法创建回调方法，将代理类型对应的participant虚方法进行包装，对应的是被动方法，例如：RenameCallBackHandler
        //4. 创建代理类型新的虚方法和对象初始化方法，例如：Rename 方法 Name__DelegateHandler.Invoke(name);created
        protected void GenerateMethodDelegate() {

            //获取被代理类型中的虚方法
            MethodInfo[] mis = (from mi in this._baseType.GetMethods()
                                where mi.DeclaringType.Equals(this._baseType) && mi.IsVirtual
                                select mi).ToArray();

            // GetMethods returns public members only, and the DeclaringType filter drops inherited
            // ones, so only public virtual methods declared directly on the base type get proxied.
            // The four builder arrays share index i with mis. GenerateConstructor relies on this
            // to pair each field with its callback and its delegate constructor.
            this._nestedDelegateBuilders = new TypeBuilder[mis.Length];
            this._nestedDelegateCotrs = new ConstructorBuilder[mis.Length];
            this._fieldDelegateBuilders = new FieldBuilder[mis.Length];
            this._callBackMethodBuilders = new MethodBuilder[mis.Length];

            for (int i = 0; i < mis.Length; i++) {
                ParameterInfo[] pis = mis[i].GetParameters();      //3.1 对于每一个虚方法，获取参数信息                
                
                //3.2 创建新的委托类型
                Type[] paramTypes = (from mps in pis select mps.ParameterType).ToArray();//新建一个数组，用来存储参数类型

                //新建嵌套类型的委托类型，名为方法名+DelegateClass；
                this._nestedDelegateBuilders[i] = _proxyTypeBuilder.DefineNestedType("__" + mis[i].Name + "DelegateClass" + mis[i].GetHashCode().ToString(), TypeAttributes.NestedPublic | TypeAttributes.Sealed | TypeAttributes.Public, typeof(MulticastDelegate));
                //为Delegate类型添加构造函数
                this._nestedDelegateCotrs[i] = _nestedDelegateBuilders[i].DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new Type[] { typeof(object), typeof(IntPtr) });
                //设置构造函数的实现标识
                this._nestedDelegateCotrs[i].SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);

                //为新的委托类型添加Invoke方法，参数取相应的虚方法的参数表，标为公共方法
                MethodBuilder invoke = _nestedDelegateBuilders[i].DefineMethod("Invoke", MethodAttributes.Public, CallingConventions.Standard, mis[i].ReturnType, paramTypes);
                //设置方法的实现标识
                invoke.SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);

                // Completes the nested delegate type. Its constructor and Invoke bodies come from
                // the runtime, as the Runtime|Managed flags request. The method's hash code in the
                // type name keeps overloads that share a name from using the same type name.
                this._nestedDelegateBuilders[i].CreateType();    //其实是Delegate的派生类型

                //3.3创建在委托中需要使用的字段，对应新建的委托类型的名字，并在前面加上__方法名DelegateHandler，例如：__RenameDelegateHandler
                this._fieldDelegateBuilders[i] = _proxyTypeBuilder.DefineField("__" + mis[i].Name + "DelegateHandler", this._nestedDelegateBuilders[i], FieldAttributes.Private);

                //3.4 创建回调方法，被动方法，如果代理类型实例的父类实例调用方法，则缺省调用的是被代理类型（父类）的虚方法，这种被动方法，可以让回调方法被调用
                this._callBackMethodBuilders[i] = _proxyTypeBuilder.DefineMethod("__" + mis[i].Name + "CallBackHandler", MethodAttributes.Private, CallingConventions.Standard, mis[i].ReturnType, paramTypes);
                //生成回调方法实现的IL
                this.GenerateCallBackMethodIL(mis[i], this._callBackMethodBuilders[i], paramTypes);

                //4. 复写虚方法，在虚方法中，首先是创建被代理对象，然后调用被代理的对象的方法                
                MethodBuilder mb = _proxyTypeBuilder.DefineMethod(mis[i].Name, MethodAttributes.Virtual | MethodAttributes.Public, CallingConventions.Standard, mis[i].ReturnType, paramTypes);
                //生成复写方法实现的IL
                this.GenerateProxyMethodIL(mis[i], mb, this._fieldDelegateBuilders[i], paramTypes);


            }
        }
        protected void GenerateCallBackMethodIL(MethodInfo method, MethodBuilder methodBuilder, Type[] methodArgs) {
            //创建IL生成器
            ILGenerator gen = methodBuilder.GetILGenerator();
            //调用原方法的实现（方法找不到更高的派生方法，因为代理类型是被代理类型的派生子类，虽然构建了同名的更高靠后的虚方法）
            gen.Emit(OpCodes.Ldarg_0);//把当前的自己放入栈顶（也就是当前类型子类实例）
            // Ldarg uses i + 1 because argument 0 is this; for Rename(string name), name is loaded
            // as argument 1.
            for (int i = 0; i < methodArgs.Length; i++) {
                gen.Emit(OpCodes.Ldarg, (short)(i + 1));//把参数放入栈顶
            }
            // OpCodes.Call binds to the base type's own implementation. A virtual call would
            // dispatch to the proxy's override and loop back through the interceptor again.
            gen.Emit(OpCodes.Call, method);//调用虚方法
            gen.Emit(OpCodes.Ret);
        }

        protected void GenerateProxyMethodIL(MethodInfo method, MethodBuilder methodBuilder, FieldBuilder methodDelg, Type[] methodArgs) {
            ILGenerator gen = methodBuilder.GetILGenerator();
            // The emitted body is equivalent to: find this method on the runtime type by name and
            // parameter types, box the arguments into an object[] args, and call
            // InterceptorBase.Call(methodInfo, this.__XDelegateHandler, args). It then writes ref
            // results back and returns the unboxed result.
            LocalBuilder localMet = gen.DeclareLocal(typeof(MethodInfo));//生成一个MethodInfo局部变量
            LocalBuilder localArgs = gen.DeclareLocal(typeof(Type[]));//生成一个Type （参数类型）的数组局部变量  parameterTypes
            LocalBuilder localParms = gen.DeclareLocal(typeof(object[]));//生成一个object（参数实例）数组局部变量  parameters

            gen.Emit(OpCodes.Nop);//生成空OP代码

            gen.Emit(OpCodes.Ldarg_0);//把当前对象放入栈顶

            gen.Emit(OpCodes.Call, typeof(System.Object).GetMethod("GetType"));//跳用当前对象的GetType()方法，从栈顶弹出当前对象，并复制GetType()方法返回对象的信息类类型，因此栈顶所存的对象就是类型。

            gen.Emit(OpCodes.Ldstr, method.Name);//把方法名放入栈顶

            gen.Emit(OpCodes.Ldc_I4, methodArgs.Length);//arg_m的个数放入栈顶

            gen.Emit(OpCodes.Newarr, typeof(Type));//创建一个类型数组，数组长度为栈顶值，也就是arg_m的个数

            gen.Emit(OpCodes.Stloc, localArgs);//把arg_m类型数组赋值为localArgs

            gen.Emit(OpCodes.Ldloc, localArgs);//把localArgs放入栈顶

            for (int j = 0; j < methodArgs.Length; j++) {
                gen.Emit(OpCodes.Ldc_I4, j);//把 arg_j索引值放入栈顶
                // A by-ref parameter is loaded as its element type and turned back into a ref type
                // with MakeByRefType. GetMethod can then match TryGet(string, ref int) through
                // typeof(int).MakeByRefType().
                gen.Emit(OpCodes.Ldtoken, methodArgs[j].IsByRef ? methodArgs[j].GetElementType() : methodArgs[j]);//为arg_m创建一个RuntimeTypeHandle，并把其放入栈顶
                gen.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle",
                new Type[] { typeof(RuntimeTypeHandle) }));//从栈顶RuntimeTypeHandle对象创建其类型，并把此类型放入栈顶
                if (methodArgs[j].IsByRef) gen.Emit(OpCodes.Callvirt, typeof(Type).GetMethod("MakeByRefType"));//ref/out 参数的类型
                gen.Emit(OpCodes.Stelem_Ref);//将arg_m的类型存入localArgs类型数组中下标为arg_j索引值的数组元素中
                gen.Emit(OpCodes.Ldloc, localArgs);//在栈顶放入localArgs，以便下一次循环赋值
            }

            // The lookup runs on the runtime type, so it finds the proxy's public override, whose
            // parameter types match exactly.
            gen.Emit(OpCodes.Callvirt, typeof(Type).GetMethod("GetMethod",
            new Type[] { typeof(string), typeof(Type[]) }));//调用GetMethod方法（当前对象的实际类型）

            gen.Emit(OpCodes.Stloc, localMet);//把调用返回的method类型对象赋值为localMet；

            gen.Emit(OpCodes.Ldloc, localMet);//在栈顶放入localMet
            gen.Emit(OpCodes.Ldarg_0);//把当前对象放入栈顶
            gen.Emit(OpCodes.Ldfld, methodDelg);//取出当前对象中的字段(特定名称的委托类型)并把其放入栈顶

            gen.Emit(OpCodes.Ldc_I4, methodArgs.Length);//把arg_n的个数放入栈顶
            gen.Emit(OpCodes.Newarr, typeof(object));//创建一个与栈顶值（arg_n的个数）数组长度相同的object数组

            gen.Emit(OpCodes.Stloc, localParms);//并将其赋值为localParms


            gen.Emit(OpCodes.Ldloc, localParms);//在栈顶放入localParms

            for (int h = 0; h < methodArgs.Length; h++) {
                gen.Emit(OpCodes.Ldc_I4, h);//把 arg_h索引值放入栈顶
                gen.Emit(OpCodes.Ldarg, (short)(h + 1));//将参数arg_h放入栈顶
                // For ref/out parameters the argument holds an address, so Ldobj reads the value
                // before boxing; an int passed by ref is read, then boxed as Int32. Boxing a
                // reference type leaves it unchanged.
                if (methodArgs[h].IsByRef) gen.Emit(OpCodes.Ldobj, methodArgs[h].GetElementType());//ref/out 参数取其值
                gen.Emit(OpCodes.Box, methodArgs[h].IsByRef ? methodArgs[h].GetElementType() : methodArgs[h]);//将arg_h装箱放入栈顶
                gen.Emit(OpCodes.Stelem_Ref);//将arg_n元素存入localParms的数组中的arg_h位置的元素中
                gen.Emit(OpCodes.Ldloc, localParms);//在栈顶放入localParms
            }

            gen.Emit(OpCodes.Call, typeof(InterceptorBase).GetMethod("Call",
            new Type[] { typeof(MethodInfo), typeof(MulticastDelegate), typeof(object[]) }));//调用InterceptorBase.Call方法，从栈顶（当前栈顶的是：localMet, 对象本身，方法委托字段，参数长度，参数localParms）中弹出参数

            for (int h = 0; h < methodArgs.Length; h++) {//ref/out 参数：将 localParms 中的新值写回
                if (!methodArgs[h].IsByRef) continue;
                // New values are present because MethodInfo.Invoke, used by FinalMethodCall,
                // stores ref/out results back into the same object array. Each value is unboxed
                // and stored through the caller's address.
                gen.Emit(OpCodes.Ldarg, (short)(h + 1));
                gen.Emit(OpCodes.Ldloc, localParms);
                gen.Emit(OpCodes.Ldc_I4, h);
                gen.Emit(OpCodes.Ldelem_Ref);
                gen.Emit(OpCodes.Unbox_Any, methodArgs[h].GetElementType());
                gen.Emit(OpCodes.Stobj, methodArgs[h].GetElementType());
            }

            // Call leaves an object on the stack. For void methods it is discarded. Otherwise
            // Unbox_Any casts it for reference return types and unboxes it for value types, and a
            // null result throws NullReferenceException for a value-type return.
            if (method.ReturnType.Equals(typeof(void))) {
                gen.Emit(OpCodes.Pop);//如果返回类型是void时，弹出测试数据
            } else {
                gen.Emit(OpCodes.Unbox_Any, method.ReturnType);//解压返回对象为method返回类型
            }
            gen.Emit(OpCodes.Ret);//调用函数return，XxxxHandlerDelegateInner方法返回的是栈顶的还回值
        }
        protected void GenerateConstructor() {

            ConstructorBuilder constructor = this._proxyTypeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, null);

            ILGenerator gen = constructor.GetILGenerator();
            gen.Emit(OpCodes.Ldarg_0);
            // The proxy's only constructor takes no parameters and chains to the base type's
            // constructor. GetConstructor(Type.EmptyTypes) finds only a public parameterless one,
            // so the base type needs it.
            gen.Emit(OpCodes.Call, this._baseType.GetConstructor(Type.EmptyTypes));
            for (int i = 0; i < this._fieldDelegateBuilders.Length; i++) {

                // For each method this emits this.__XDelegateHandler = new delegate(this,
                // __XCallBackHandler). The first Ldarg_0 is the target of Stfld and the second is
                // the delegate's object argument, with Ldftn supplying the IntPtr.
                gen.Emit(OpCodes.Ldarg_0);

                gen.Emit(OpCodes.Ldarg_0);
                gen.Emit(OpCodes.Ldftn, this._callBackMethodBuilders[i]);
                gen.Emit(OpCodes.Newobj, this._nestedDelegateCotrs[i]);                
                gen.Emit(OpCodes.Stfld, this._fieldDelegateBuilders[i]);
            }

            gen.Emit(OpCodes.Ret);
        }

        #endregion
    }
}
