/*
 * Defines chainable registry queries. TRegistryQuery must itself be the query interface, so
 * OfType, WherePasses and Where return that same query type and can be chained. IRegistry adds
 * lookup by identity and a Registered event. Because TItemId must derive from TItemSpec, an
 * identity can also be used wherever a spec is expected. The versioned query narrows specs to
 * RegistryVersionedSpec and adds QueryLatest.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Registry
{
    public delegate void ItemRegisterd<TItem>(TItem item);

    public interface IRegistry<TItem, TItemId, TItemSpec, TRegistryQuery> : IRegistryQuery<TItem, TItemSpec, TRegistryQuery>
        where TItemId : TItemSpec
        where TItemSpec : RegistrySpec
        where TRegistryQuery : IRegistryQuery<TItem, TItemSpec, TRegistryQuery>
    {
        event ItemRegisterd<TItem> Registered;
        TItem OfIdentity(TItemId id);
    }

    public interface IRegistryQuery<TItem, TItemSpec, TRegistryQuery> : IEnumerable<TItem>
        where TItemSpec : RegistrySpec
        where TRegistryQuery : IRegistryQuery<TItem, TItemSpec, TRegistryQuery>
    {
        int Count { get; }
        bool Contains(TItem target);
        bool Contains<TTargetType>() where TTargetType : TItem;
        IEnumerable<TItem> Query();
        TRegistryQuery OfType<T>();
        TRegistryQuery WherePasses(TItemSpec query);
        TRegistryQuery Where(Func<TItem, bool> filter);
    }

    public interface IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery> : IRegistryQuery<TItem, TItemSpec, TRegistryQuery>
        where TItemSpec : RegistryVersionedSpec
        where TRegistryQuery : IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery>
    {
        TItem QueryLatest();
        TItem QueryLatest(TItemSpec spec);
    }
}
