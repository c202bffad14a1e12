/*
 * Swaps a requested type for a registered replacement type, then builds an instance of the result
 * through Activator.CreateInstance with the given constructor arguments. One shared factory is
 * reached through Instance, which must be assigned before first use.
 */
using System;
using System.Collections.Generic;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class AppTemplateClassFactory
    {
        protected static volatile AppTemplateClassFactory instance;
        public static AppTemplateClassFactory Instance
        {
            get
            {
                // Reading Instance before anything has assigned it throws, rather than creating a
                // default factory.
                if (instance == null)
                {
                    throw new Exception("Create an instance of the class first.");
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        protected Dictionary<Type, Type> TypeTranslations;

        public AppTemplateClassFactory()
        {
            TypeTranslations = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// The replacement type comes first and the requested type second; registering the same
        /// requested type again overwrites its earlier replacement.
        /// </summary>
        public virtual void AddClassTranslation(Type toType, Type fromType)
        {
            if (TypeTranslations.ContainsKey(fromType))
            {
                TypeTranslations[fromType] = toType;
            }
            else
            {
                TypeTranslations.Add(fromType, toType);
            }
        }

        public virtual object CreateTranslatedInstance(Type type, params object[] args)
        {
            return Activator.CreateInstance(GetTranslatedType(type), args);
        }

        public virtual T CreateTranslatedInstance<T>(params object[] args) 
        {
            return (T)Activator.CreateInstance(GetTranslatedType(typeof(T)), args);
        }

        public virtual Type GetTranslatedType(Type type)
        {
            // A type with no registration maps to itself, so CreateTranslatedInstance then builds
            // the requested type directly.
            Type ret = type;

            if (TypeTranslations.ContainsKey(type))
            {
                ret = TypeTranslations[type];
            }
            return ret;
        }
    }
}
