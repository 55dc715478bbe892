/*
 * Edit returns a value of the type it was given, and Register ties a callback to names.
 */
using System;

namespace Interfaces
{
    public interface ILiveEdit
    {
        TData Edit<TData>(string name, TData list);

        void Register(Action whenUpdated, params string[] registerFor);
    }
}
