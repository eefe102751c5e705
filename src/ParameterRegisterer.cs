/*
 * Connects parameters to incoming CAN frames. Each registered Parameter gets its own formula
 * calculation item built from its FormulaInputItem. Every CAN data frame delivered through
 * GetFrames is fed to all items, and CurrentValue is updated on each successful calculation.
 * Registrations live in a ConcurrentDictionary, whose enumeration does not throw when parameters
 * are registered or removed meanwhile.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary;

namespace CanSnifferWPF
{
    public class ParameterRegisterer : IDisposable, IFrameGetable<FrameLLC>
    {
        private ConcurrentDictionary<Parameter, FormulaReceiveFrameCalculationItem> registeredParameters
            = new ConcurrentDictionary<Parameter, FormulaReceiveFrameCalculationItem>();

        public IEnumerable<KeyValuePair<Parameter, FormulaReceiveFrameCalculationItem>> RegisteredParameters
        {
            get
            {
                // Returns a copy, so callers see a fixed snapshot.
                return registeredParameters.ToList();
            }
        }

        /// <summary>
        /// Returns false when the parameter is already registered; the existing item stays in use.
        /// </summary>
        public bool RegisterParameter(Parameter parameter)
        {
            var item = new FormulaReceiveFrameCalculationItem(
                new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                new MartinDataComparerFactory("%", "?"),
                new StandardInterpreterFactoryWithVariablesConfigs(),
                parameter.FormulaInputItem);

            return registeredParameters.TryAdd(parameter, item);
        }

        /// <summary>
        /// Disposes the item it removes; returns false when the parameter was not registered.
        /// </summary>
        public bool UnregisterParameter(Parameter parameter)
        {
            FormulaReceiveFrameCalculationItem item;
            if (registeredParameters.TryRemove(parameter, out item))
            {
                item.Dispose();
                return true;
            }
            return false;
        }

        private bool alreadyDisposed;

        /// <summary>
        /// Frames other than FrameCanData are ignored. When CalculateValue returns false, that
        /// parameter's CurrentValue is left unchanged.
        /// </summary>
        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            foreach (var frame in e.Frames)
            {
                FrameCanData canFrame = frame as FrameCanData;
                if (canFrame != null)
                {
                    foreach (var registeredParameter in registeredParameters)
                    {
                        registeredParameter.Value.FrameCanData = canFrame;
                        if (registeredParameter.Value.CalculateValue())
                            registeredParameter.Key.CurrentValue = registeredParameter.Value.FormulaValueItem.Value;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes using the disposing pattern.
        /// </summary>
        /// <param name="disposing">If true being called from dispose else from finalize.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing. Items are disposed but stay in the dictionary.
            if (alreadyDisposed) return;

            if (disposing)
            {
                foreach (var parameter in registeredParameters)
                {
                    parameter.Value.Dispose();
                }
            }
            alreadyDisposed = true;
        }
    }
}
