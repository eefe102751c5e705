/*
 * Holds the root Composite of the parameter tree and a ParametersCalculator. Replacing
 * MainComponent raises PropertyChanged so bindings follow the new tree, while setting
 * ParametersCalculator raises no notification.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace CanSnifferWPF
{
    public class ParametersModel : INotifyPropertyChanged
    {
        private Composite composite;
        public Composite MainComponent
        {
            get
            {
                return composite;
            }
            set
            {
                composite = value;
                NotifyPropertyChange("MainComponent");
            }
        }

        private ParametersCalculator parametersCalculator;
        public ParametersCalculator ParametersCalculator
        {
            get
            {
                return parametersCalculator;
            }
            set
            {
                parametersCalculator = value;
            }
        }

        public ParametersModel()
        {   
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A local copy keeps the handler from turning null between the check and the call.
        /// </summary>
        protected void NotifyPropertyChange(String propertyName)
        {
            PropertyChangedEventHandler _notificator = this.PropertyChanged;
            if (_notificator != null)
                _notificator(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
