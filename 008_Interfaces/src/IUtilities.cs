using System;
using System.Collections.Generic;

namespace Interfaces
{
    public interface IUtilities
    {
        /// <summary>
        /// Portiert Elemente aus einer Queue in einer andere. Achtung, die zu portierenden Elemente
        /// in der alten Queue müssen die Bedingung [heißt bei meistens CanMerge(IItem nextItem)] erfüllen,
        /// die der mergeFrom.Last erfüllt.
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="mergeFrom"></param>
        /// <param name="mergeTo"></param>
        void Merge<TData>(IDictionary<Guid, TData> mergeFrom,
            IDictionary<Guid, TData> mergeTo,
            IPinning pinning) where TData : IItem;

        /// <summary>
        /// Returns a bool, unlike the overload above, which reports nothing.
        /// </summary>
        bool Merge<TData>(IDictionary<Guid, TData> mergeFrom,
            IDictionary<Guid, TData> mergeTo,
            DoMerge<TData> mergeMethod,
            Predicate<TData> doRemove,
            Action<TData> DoWithRemaining);
            

        Guid GenerateGuid(object obj);

        void DoOnGuiDispatcher(System.Windows.Threading.DispatcherPriority prio, Action act);
        void DoOnGuiDispatcher(Action act);
        void DoSynchronouslyOnGuiDispatcher(Action act);
        /// <summary>
        /// Blocks the caller until the GUI dispatcher has run the function, so calling it from a
        /// thread the GUI thread waits on can deadlock.
        /// </summary>
        T DoSynchronouslyOnGuiDispatcher<T>(Func<T> act);

        /// <summary>
        /// Exceptions from the action go to OnException because they cannot reach the caller across
        /// threads.
        /// </summary>
        void DoOnBackgroundWorker(Action act, Action<Exception> OnException);

        long GetNextUniqueValue();

        /// <summary>
        /// Rückgabe von true, bedeutet, dass die Source an das Target verschmolzen werden soll.
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>

        bool Merge<TData>(ref TData from, ref TData to, Action doWhenChanged);

        double ConvertDoubleValue(ConversionFactor factor, double value);

        List<TData> SafeListConvert<TData>(TData[] array);

        string GetFullProgrammDataPath(string filename);
        string GetPersistentProgrammDataPath(string filename);
        string GetFullProgrammExecutionPath(string filename);

        /// <summary>
        /// The ref flag lets several PropMerge calls in a row collect one combined changed state.
        /// </summary>
        T PropMerge<T>(T oldValue, T newValue, ref bool changed);

        Func<double, string> GetUnitWithSizeIndicatorConverter(string unitString, string numberFormat);

        void ThrowOnGuiDispatcher(Action act);
    }
}
