/*
 * Generic CRUD contract in which every operation returns an observable and writes signal
 * completion with Unit. AllowNull relaxes NullGuard checks across the contract.
 */
using System;
using System.Reactive;
using NullGuard;

namespace Evtalix.Services
{
    /// <summary>
    /// CRUD interface
    /// </summary>
    /// <typeparam name="T">Data entity type</typeparam>
    [AllowNull]
    public interface IDataService<T>
    {
        IObservable<T> Get(int id);
        IObservable<T> All();
        IObservable<Unit> Insert(T obj);
        IObservable<Unit> Update(T obj);
        IObservable<Unit> Delete(int id);
    }
}
