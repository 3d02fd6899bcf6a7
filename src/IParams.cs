/*
 * Parameter sets: a template exposes a name-to-value dictionary, and IParams adds typed get and
 * set of a parameter for a given Code.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code
{
    public interface IParamsTemplate : IEquatable<IParamsTemplate>
    {
        Dictionary<string, object> Parameters { get; }
    }
}

namespace Rhino.Runtime.Code.Parameters
{
    public interface IParams : IParamsTemplate
    {
        void Set<TValue>(Code code, string paramId, TValue value);
        TValue Get<TValue>(Code code, string paramId);
    }
}
