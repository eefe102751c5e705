/*
 * Keeps one process-wide registry of Parameter objects keyed by 64-bit id, mirrored in an
 * ObservableCollection for binding. Changes are announced through ParameterAssigned and
 * ParameterRemoved. AssignId keeps a parameter's existing id when it is nonzero, free and starts
 * with the requested prefix bytes; otherwise it draws random ids until one is free and nonzero.
 * AssignId, RemoveParameter and Clear change the dictionary and the collection together, so they
 * hold the same parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace CanSnifferWPF
{
    public class ParameterEventArgs : EventArgs
    {
        public Parameter Parameter { get; private set; }
        public ParameterEventArgs(Parameter parameter)
        {
            this.Parameter = parameter;
        }
    }

    public class ParameterIdManager
    {
        /// <summary>
        /// Eager static instance; the private constructor leaves Instance as the only way to reach
        /// the registry.
        /// </summary>
        static ParameterIdManager instance = new ParameterIdManager();
        private ParameterIdManager()
        {

        }
        public static ParameterIdManager Instance
        {
            get
            {
                return instance;
            }
        }

        private Dictionary<ulong, Parameter> parameters = new Dictionary<ulong, Parameter>();
        /// <summary>
        /// Callers get the live dictionary, so changes made through it bypass ParametersOC and the
        /// events.
        /// </summary>
        public Dictionary<ulong, Parameter> Parameters
        {
            get
            {
                return parameters;
            }
        }


        private ObservableCollection<Parameter> parametersOC = new ObservableCollection<Parameter>();
        public ObservableCollection<Parameter> ParametersOC
        {
            get
            {
                return parametersOC;
            }
        }


        /// <summary>
        /// Id size in bytes, matching the ulong id; longer prefixes are cut to this length.
        /// </summary>
        static readonly int IdLenght = 8;

        public void AssignId(Parameter parameter)
        {
            AssignId(parameter, new byte[0]);
        }

        public event EventHandler<ParameterEventArgs> ParameterAssigned;
        public event EventHandler<ParameterEventArgs> ParameterRemoved;

        /// <summary>
        /// The prefix is compared with the first bytes of the current id in BitConverter byte
        /// order. Example: with prefix {1, 2}, an id whose bytes start 1, 2 is kept if free.
        /// Otherwise, bytes 0 and 1 of the new id are 1 and 2 and the other six are random.
        /// </summary>
        public void AssignId(Parameter parameter, byte[] prefix)
        {
            Parameter _searched;
            int _prefixLength = (prefix.Length <= ParameterIdManager.IdLenght ? prefix.Length : ParameterIdManager.IdLenght);
            byte[] _parameterIdBytes = BitConverter.GetBytes(parameter.id);
            byte[] _parameterIdPrefix = new byte[_prefixLength];
            Buffer.BlockCopy(_parameterIdBytes, 0, _parameterIdPrefix, 0, _prefixLength);
            bool _isArrayEqual = prefix.SequenceEqual(_parameterIdPrefix);


            // When this very object is already registered, nothing happens if the prefix matches.
            // Otherwise it is removed, raising ParameterRemoved, and then falls through to get a
            // new id.
            if (parameters.TryGetValue(parameter.id, out _searched) && _searched == parameter)
            {
                if (_isArrayEqual)
                    return;
                else
                    RemoveParameter(parameter);
            }

            // A zero id counts as unassigned. An id held by another parameter, or lacking the
            // prefix, also forces a new one.
            if (parameter.id != 0 && !parameters.ContainsKey(parameter.id) && _isArrayEqual)
            {
                parameters.Add(parameter.id, parameter);
                parametersOC.Add(parameter);

                var handler = ParameterAssigned;
                if (handler != null)
                    handler(this, new ParameterEventArgs(parameter));
            }
            else
            {
                Random _random = new Random();

                ulong _parameterId;

                byte[] _randomBytes = new byte[ParameterIdManager.IdLenght - _prefixLength];
                byte[] _idBytes;

                // Retries until the candidate is neither taken nor zero, so every registered id is
                // unique and nonzero.
                do
                {
                    _random.NextBytes(_randomBytes);

                    _idBytes = new byte[ParameterIdManager.IdLenght];
                    Buffer.BlockCopy(prefix, 0, _idBytes, 0, _prefixLength);
                    Buffer.BlockCopy(_randomBytes, 0, _idBytes, _prefixLength, _randomBytes.Length);
                    _parameterId = BitConverter.ToUInt64(_idBytes, 0);

                } while (parameters.ContainsKey(_parameterId) || _parameterId == 0);

                // The id is written back before registering, so the dictionary key and
                // parameter.id agree.
                parameter.id = _parameterId;
                parameters.Add(_parameterId, parameter);
                parametersOC.Add(parameter);
                var handler = ParameterAssigned;
                if (handler != null)
                    handler(this, new ParameterEventArgs(parameter));
            }

        }

        /// <summary>
        /// Removes only when the id maps to this very object, so a different parameter with the
        /// same id stays registered.
        /// </summary>
        public void RemoveParameter(Parameter parameter)
        {
            Parameter _searched;
            if (parameters.TryGetValue(parameter.id, out _searched) && _searched == parameter)
            {
                parameters.Remove(parameter.id);
                parametersOC.Remove(parameter);
                var handler = ParameterRemoved;
                if (handler != null)
                    handler(this, new ParameterEventArgs(parameter));
            }
        }

        /// <summary>
        /// ParameterRemoved is raised for every parameter before the collections are emptied, so
        /// handlers still find them registered.
        /// </summary>
        public void Clear()
        {
            foreach (var param in parameters)
            {
                var handler = ParameterRemoved;
                if (handler != null)
                    handler(this, new ParameterEventArgs(param.Value));
            }
            parameters.Clear();
            parametersOC.Clear();
        }
    }
}
