/*
 * Turns received CAN frames into parameter values and pushes transmit parameter values out as
 * frames. It watches every parameter in the ParameterIdManager and keeps a calculation only for
 * parameters that are used and have no formula error. Receive and None parameters get a receive
 * calculation, a value slot and an idle counter; transmit parameters get a transmit calculation
 * and an autonomic sender entry. GetFrames feeds incoming data frames to all receive calculations.
 * An 80 ms timer publishes fresh results to CurrentValue, and a one-second timer clears stale
 * ones. Dispose stops the timers and detaches the handlers.
 */
namespace CanSnifferWPF
{
    using Calmelia.CanSnifferFormula;
    using Calmelia.CanSnifferModel;
    using Infralution.Localization.Wpf;
    using Microsoft.Windows.Controls;
    using MPProject.CommunicationClassLibrary;
    using MPProject.MPModelLibrary;
    using MPProject.MPModelLibrary.GUI.ViewModels;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;

    public class ParametersCalculator : IFrameGetable<FrameLLC>, IDisposable
    {
        private ParameterIdManager parameterIdManager;

        private IFrameLLCSender frameLLCSender;

        private Timer clearTimer;

        private Timer valueSetTimer;

        private bool alreadyDisposed;

        /// <summary>
        /// While false, GetFrames ignores every incoming frame.
        /// </summary>
        public bool IsCounted { get; set; }

        /// <summary>
        /// May be null, in which case transmit parameters get no sender entry and StopCyclicSending
        /// does nothing.
        /// </summary>
        public ExtendableList ParametersSenders { private get; set; }

        private ConcurrentDictionary<Parameter, FormulaReceiveFrameCalculationItem> receiveParametersDic = new ConcurrentDictionary<Parameter, FormulaReceiveFrameCalculationItem>();

        private ConcurrentDictionary<Parameter, FormulaTransmitFrameCalculationItem> transmitParametersDic = new ConcurrentDictionary<Parameter, FormulaTransmitFrameCalculationItem>();

        /// <summary>
        /// Latest calculated value per receive parameter, waiting for the 80 ms publish timer.
        /// </summary>
        private ConcurrentDictionary<Parameter, ValueModule> valueDic = new ConcurrentDictionary<Parameter, ValueModule>();

        /// <summary>
        /// Seconds since each receive parameter last produced a value, counted by the one-second
        /// timer.
        /// </summary>
        private ConcurrentDictionary<Parameter, TimeModule> clearValueDic = new ConcurrentDictionary<Parameter, TimeModule>();

        public ParametersCalculator(ParameterIdManager parameterIdManager, IFrameLLCSender frameLLCSender)
        {
            this.frameLLCSender = frameLLCSender;
            this.parameterIdManager = parameterIdManager;

            // Zestaw własności parametrów do obserwowania w celu dodania Formuly
            foreach (var parameter in parameterIdManager.Parameters)
            {
                // Zdarzenie wywoływane zmianą formuły parametru
                parameter.Value.PropertyChanged += OnFormulaPropertyChanged;

                if (parameter.Value.IsUsed && !parameter.Value.FormulaError)
                    AddParameter(parameter.Value);
            }

            // Zdarzenie wywoływane wstawieniem nowego parametru
            this.parameterIdManager.ParameterAssigned += OnParameterAssigned;

            // Zdarzenie wywoływane usunięciem parametru
            this.parameterIdManager.ParameterRemoved += OnParameterRemoved;

            // Elapsed runs on thread-pool threads, so ClearValues and SetValues can overlap
            // GetFrames; the concurrent dictionaries let them enumerate while entries are added or
            // removed.
            clearTimer = new Timer();
            clearTimer.Interval = 1000;
            clearTimer.AutoReset = true;
            clearTimer.Elapsed += ClearValues;
            clearTimer.Start();

            valueSetTimer = new Timer { Interval = 80, AutoReset = true };
            valueSetTimer.Elapsed += SetValues;
            valueSetTimer.Start();
        }

        public void StopCyclicSending()
        {
            if (ParametersSenders != null)
            {
                foreach (var x in ParametersSenders.Collection)
                {
                    var parameterSender = x as ParameterSender;
                    
                    if (parameterSender != null && parameterSender.Autonomic)
                    {
                        // Raises IsRunning, which OnParameterCurrentValueChanged turns into
                        // stopping the matching send runner for registered transmit parameters.
                        parameterSender.Parameter.IsRunning = false;
                    }
                }
            }
        }

        private void SetValues(object sender, ElapsedEventArgs e)
        {
            // Publishes only values marked unread, so within one 80 ms window only the last result
            // reaches CurrentValue. A parameter with no new frame raises no event.
            foreach (var value in valueDic)
            {
                if (!value.Value.read)
                {
                    value.Value.read = true;
                    value.Key.CurrentValue = value.Value.value;
                }
            }
        }

        private void ClearValues(object sender, ElapsedEventArgs e)
        {
            foreach (var value in clearValueDic)
            {
                // Counts ticks of roughly one second. With a timeout of 5, the value is cleared on
                // the sixth tick without a frame. It is then set to null again on each later tick
                // until a frame resets the counter.
                value.Value.time++;
                if (value.Key.ValueAutoClear && value.Value.time > value.Key.AutoClearTimeOut)
                {
                    value.Key.CurrentValue = null;
                }
            }
        }

        private class TimeModule
        {
            /// <summary>
            /// Written by the clear timer and reset by GetFrames, both without locking.
            /// </summary>
            public uint time;
        }

        private class ValueModule
        {
            public object value;
            /// <summary>
            /// Starts true so nothing is published before the first successful calculation.
            /// </summary>
            public bool read;
        }

        #region Event handling
        #region Parameter handling
        /// <summary>
        /// Zdarzenie wywoływane usuwaniem parametru
        /// </summary>
        private void OnParameterRemoved(object sender, ParameterEventArgs e)
        {
            e.Parameter.PropertyChanged -= OnFormulaPropertyChanged;
            // Unsubscribing first means a later IsUsed change on the removed parameter cannot add
            // it back.
            RemoveParameter(e.Parameter);
        }

        /// <summary>
        /// Zdarzenie wywoływane wstawieniem parametru
        /// </summary>
        private void OnParameterAssigned(object sender, ParameterEventArgs e)
        {
            // Zdarzenie wywoływane zmianą formuły parametru
            e.Parameter.PropertyChanged += OnFormulaPropertyChanged;
            
            // Same rule as in the constructor: only used parameters without a formula error get a
            // calculation.
            if(e.Parameter.IsUsed && !e.Parameter.FormulaError)
            {
                AddParameter(e.Parameter);
            }

        }

        /// <summary>
        /// Zdarzenie wywoływane zmianą formuły parametru
        /// </summary>
        private void OnFormulaPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Parameter parameter = sender as Parameter;
            
            // Reacts only to the two properties that decide registration, so the frequent
            // CurrentValue events pass through untouched.
            if (parameter != null && (e.PropertyName == "IsUsed" || e.PropertyName == "FormulaError"))
            {
                if (parameter.IsUsed && !parameter.FormulaError)
                {
                    AddParameter(parameter);
                }
                else
                {
                    RemoveParameter(parameter);
                }
            }
        }

        private void AddParameter(Parameter parameter)
        {
            // ContainsKey makes repeated calls harmless, which matters because every IsUsed or
            // FormulaError change lands here while the parameter stays eligible.
            if (parameter.Type == ParameterTypes.Receive || parameter.Type == ParameterTypes.None)
            {
                if (!receiveParametersDic.ContainsKey(parameter))
                {
                    FormulaReceiveFrameCalculationItem calculation = new FormulaReceiveFrameCalculationItem(
                        new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                        new AlnevanDataComparerFactory("%", "?"),
                        new StandardInterpreterFactoryWithVariablesConfigs(),
                        parameter.FormulaInputItem);
                    receiveParametersDic.TryAdd(parameter, calculation);
                    clearValueDic.TryAdd(parameter, new TimeModule());
                    // read is true so the publish timer skips the slot until GetFrames stores a
                    // result.
                    valueDic.TryAdd(parameter, new ValueModule { read = true });
                }
            }

            // Dodanie obliczenia dla formuł nadajnika
            if (parameter.Type == ParameterTypes.Transmit)
            {
                if (!transmitParametersDic.ContainsKey(parameter))
                {
				    FormulaTransmitFrameCalculationItem calculation = new FormulaTransmitFrameCalculationItem(
					    parameter.FormulaInputItem);
                    // Lets a new CurrentValue be turned into a frame, and IsRunning be relayed to
                    // the sender.
                    parameter.PropertyChanged += OnParameterCurrentValueChanged;
                    transmitParametersDic.TryAdd(parameter, calculation);

                    // Dodanie do listy wysłań
                    if (ParametersSenders != null)
                    {
                        ParametersSenders.Add(new ParameterSender(parameter, frameLLCSender, true));
                    }
                }
            }
        }

        private void OnParameterCurrentValueChanged(object sender, PropertyChangedEventArgs e)
        {
            var parameter = sender as Parameter;
            if (e.PropertyName == "CurrentValue" && parameter != null)
            {
                FormulaTransmitFrameCalculationItem calculation;
                if (transmitParametersDic.TryGetValue(parameter, out calculation))
                {
                    // Only the first variable configured for user input receives the value; with
                    // none, nothing is calculated or sent.
                    var userConfig = calculation.FormulaInputItem.UserVariablesConfig.FirstOrDefault(x => x.Mode == UserVariableConfig.VariableModes.UserInput);
                    if(userConfig != null)
                    {
                        userConfig.Value = parameter.CurrentValue;
                        calculation.CalculateValue();
                        // A one-off send happens only when cyclic sending is off; while running,
                        // the send runner transmits from the recalculated formula.
                        if (!parameter.IsRunning)
                            frameLLCSender.Send(calculation.FormulaValueItem.Value as FrameCanData);
                    }
                }
            }

            if (e.PropertyName == "IsRunning" && parameter != null && ParametersSenders != null)
            {
                // Picks the autonomic sender bound to this exact parameter, the kind AddParameter
                // adds.
                var parameterSender = ParametersSenders.Collection.FirstOrDefault(x => x is ParameterSender && ((ParameterSender)x).Parameter == parameter && ((ParameterSender)x).Autonomic) as ParameterSender;

                if (parameterSender != null)
                {
                    parameterSender.StandardSendRunner.IsRunning = parameter.IsRunning;
                }
            }


        }

        private void RemoveParameter(Parameter parameter)
        {
            // Each branch runs only if the parameter was registered, so removing an unregistered
            // parameter does nothing.
            if (receiveParametersDic.ContainsKey(parameter))
            {
                FormulaReceiveFrameCalculationItem calculation;

                if (receiveParametersDic.TryRemove(parameter, out calculation))
                {
                    calculation.Dispose();
                }

                TimeModule timeModule;
                ValueModule valueModule;
                clearValueDic.TryRemove(parameter, out timeModule);
                valueDic.TryRemove(parameter, out valueModule);
            }

			if (transmitParametersDic.ContainsKey(parameter))
			{
                parameter.PropertyChanged -= OnParameterCurrentValueChanged;
				FormulaTransmitFrameCalculationItem calculation;

				if (transmitParametersDic.TryRemove(parameter, out calculation))
				{
                    calculation.Dispose();
				}

				// Usuwanie paramteru z zestawu obsługi wysyłania
				if (ParametersSenders != null)
				{
                    // Copied into a list first, because removing entries while enumerating the
                    // live collection would break the enumeration.
                    var itemsToRemove = ParametersSenders.Collection.Where(x => x is ParameterSender && ((ParameterSender)x).Parameter == parameter && ((ParameterSender)x).Autonomic).ToList();
                    foreach(var parameterSender in itemsToRemove)
                    {
                        ParametersSenders.Remove(parameterSender);
                    }
				}
			}
        }

        #endregion

        #region FrameLLC handling

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            if (IsCounted)
            {
                // Skips the frame loop when no receive calculation exists.
                if (receiveParametersDic.Any())
                {
                    foreach (var frame in e.Frames)
                    {
                        var frameCanData = frame as FrameCanData;

                        if (frameCanData != null)
                        {
                            foreach (var calcItem in receiveParametersDic)
                            {
                                // Every CAN data frame is offered to every receive calculation.
                                // Frames that are not FrameCanData are skipped.
                                calcItem.Value.FrameCanData = frameCanData;
                                // A true result means this frame yielded a value for the
                                // parameter. The idle counter then restarts, and the value is
                                // queued for the next publish tick.
                                if (calcItem.Value.CalculateValue())
                                {
                                    TimeModule timeModule;
                                    if (clearValueDic.TryGetValue(calcItem.Key, out timeModule))
                                    {
                                        timeModule.time = 0;
                                    }

                                    ValueModule valueModule;
                                    if (valueDic.TryGetValue(calcItem.Key, out valueModule))
                                    {
                                        valueModule.value = calcItem.Value.FormulaValueItem.Value;
                                        valueModule.read = false;
                                     }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #endregion

        #region IDisposable
        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing.
            if (alreadyDisposed)
                return;

            if (disposing)
            {
                // Timers go first, so no more publish or clear ticks are started while handlers
                // are detached.
                clearTimer.Dispose();
                valueSetTimer.Dispose();
                parameterIdManager.ParameterAssigned -= OnParameterAssigned;
                parameterIdManager.ParameterRemoved -= OnParameterRemoved;
                // Detaches only from parameters the manager still holds.
                foreach (var parameter in parameterIdManager.Parameters)
                {
                    // Zdarzenie wywoływane zmianą formuły parametru
                    parameter.Value.PropertyChanged -= OnFormulaPropertyChanged;
                }

                foreach (var item in receiveParametersDic)
                    item.Value.Dispose();

                foreach (var item in transmitParametersDic)
                {
                    item.Key.PropertyChanged -= OnParameterCurrentValueChanged;
                    item.Value.Dispose();
                }
            }

            alreadyDisposed = true;
        }
        #endregion
    }

}
