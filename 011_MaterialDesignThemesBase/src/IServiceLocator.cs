/*
 * Declares a service registry that extends IServiceProvider with existence checks, registration by
 * instance or creator callback, removal and typed resolution.
 */
using System;

namespace MaterialDesignThemesBase
{
    public interface IServiceLocator : IServiceProvider
    {
        bool Exists(Type type);

        void Add(Type type, object value);

        void Add(Type type, System.ComponentModel.Design.ServiceCreatorCallback creatorCallback);

        void Add<T>(Func<System.ComponentModel.Design.IServiceContainer, T> creatorCallback);

        void Add<T>(T value);

        void Remove(Type type);

        T Resolve<T>();
    }
}
