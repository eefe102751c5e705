/*
 * Manages a transmitted frame parameter by splitting its formula input item's variables into
 * output variables and user-input variables. Output variables are limited by the length of
 * VariablesName, and user-input variables by the length of UserInputVariablesName. On load, each
 * output variable's bit range is written into the data byte bits that still hold the any-sign
 * value. Adding or deleting a user-input variable changes the formula input item and the bound
 * collection together. Setting the formula text stores it on the first output variable, then
 * reruns a transmit calculation and copies its error state to the parameter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Calmelia.CanSnifferFormula;
using Calmelia.MpXml;
using Infralution.Localization.Wpf;
using Microsoft.Win32;

namespace CanSnifferWPF
{
    public class TransmitParameterViewModel: ParameterViewModel
    {
        /// <summary>
        /// Names for output variables; the length of this array caps how many output variables can
        /// be added.
        /// </summary>
        public static readonly String[] VariablesName = {"N"};
        /// <summary>
        /// Names for user-input variables; three at most can exist through the add command.
        /// </summary>
        public static readonly String[] UserInputVariablesName = {"n", "m", "p"};
        #region public members
        public RelayCommand AddUserInputVariable
        {
            get;
            private set;
        }

        public RelayCommand DeleteUserInputVariable
        {
            get;
            private set;
        }

        public ObservableCollection<VariableViewModel> UserInputVariables {
            get { return userInputVariables; }
        }

        public String FormulaName {
            get {
                // Taken from the first output variable; empty when there is none.
                return variables is not null && variables.Any() ? variables[0].UserVariableConfig.Name : String.Empty;
            }
        }

        /// <summary>
        /// The formula text is kept in AdditionalInfo of the first output variable.
        /// </summary>
        public String FormulaForm {
            get
            {
                return variables is not null && variables.Any() ? variables[0].UserVariableConfig.AdditionalInfo : String.Empty;
            }
            set
            {
                // With no output variable the new text is dropped, and no error check or change
                // notice happens.
                if (variables is not null && variables.Any())
                {
                    variables[0].UserVariableConfig.AdditionalInfo = value;
                    // Errors are recomputed on every edit, before the change is announced.
                    CheckErrors();
                    NotifyPropertyChange(nameof(FormulaForm));
                }
            }
        }
        #endregion
        
        #region private members
        private readonly ObservableCollection<VariableViewModel> userInputVariables = new();
        #endregion
        
        public TransmitParameterViewModel(Parameter parameter)
            : base(parameter)
        {
            AddUserInputVariable =
                new RelayCommand(AddUserInputVariableExecute, CanAddUserVariableInputCommandExecute);
            DeleteUserInputVariable =
                new RelayCommand(DeleteUserInputVariableExecute, CanDeleteUserInputVariableExecute);
        }

        #region protected members
        /// <summary>
        /// Output variables go to the base variables collection and user-input variables to
        /// userInputVariables. All other modes are ignored.
        /// </summary>
        protected override void ConvertFromFormulaInputItemToVariables()
        {
            var outputVariables = Parameter.FormulaInputItem.UserVariablesConfig.Where(
                x => x.Mode == UserVariableConfig.VariableModes.Output).ToArray();

            foreach (var v in outputVariables)
            {
                // Bits are marked only for a range with 0 <= StartBit <= EndBit. For example,
                // StartBit 10 and EndBit 13 give byte 1, bits 2 to 5. The variable is still added
                // even when its range is skipped.
                if (v.StartBit <= v.EndBit && v.StartBit >= 0 && v.EndBit >= 0)
                {
                    for (int i = v.StartBit; i <= v.EndBit; i++)
                    {
                        int byteNum = i / 8;
                        int bit = i % 8;
                        // Bits past the last data byte are skipped, and a bit already holding
                        // another value keeps it.
                        if (byteNum < dataBytes.Count &&
                            dataBytes[byteNum].BitValues[bit].Value == DataByteValue.AnySign)
                        {
                            dataBytes[byteNum].BitValues[bit].Value = v.Name;
                        }
                    }
                }

                variables.Add(new VariableViewModel(variables, v));
            }

            // This local shadows the field, so the loop below uses this. to reach the collection.
            var userInputVariables = Parameter.FormulaInputItem.UserVariablesConfig.Where(
                x => x.Mode == UserVariableConfig.VariableModes.UserInput).ToArray();

            foreach (var v in userInputVariables)
            {
                this.userInputVariables.Add(new VariableViewModel(this.userInputVariables, v));
            }
        }

        protected override bool CanAddVariableExecute(object obj)
        {
            return variables.Count < VariablesName.Length;
        }

        /// <summary>
        /// Takes the first name from VariablesName that no current variable uses, creates it in the
        /// formula input item as an output variable, and then wraps it.
        /// </summary>
        protected override void AddVariableExecute(object obj)
        {
            string name = null;
            for (int i = 0; i < VariablesName.Length; i++)
            {
                if (variables.FirstOrDefault(x => x.Name == VariablesName[i]) == null)
                {
                    name = VariablesName[i];
                    break;
                }
            }

            var userVar = this.Parameter.FormulaInputItem.AddVariable(name);
            userVar.Mode = UserVariableConfig.VariableModes.Output;
            var variableViewModel = new VariableViewModel(variables, userVar);
            variables.Add(variableViewModel);
        }
        
        private bool CanAddUserVariableInputCommandExecute(object obj)
        {
            return userInputVariables.Count < UserInputVariablesName.Length;
        }

        /// <summary>
        /// Works like AddVariableExecute for user-input names. For example, with n and p present, m
        /// is chosen.
        /// </summary>
        private void AddUserInputVariableExecute(object obj)
        {
            string name = null;
            for (int i = 0; i < UserInputVariablesName.Length; i++)
            {
                if (userInputVariables.FirstOrDefault(x => x.Name == UserInputVariablesName[i]) == null)
                {
                    name = UserInputVariablesName[i];
                    break;
                }
            }

            var userVar = this.Parameter.FormulaInputItem.AddVariable(name);
            userVar.Mode = UserVariableConfig.VariableModes.UserInput;
            var variableViewModel = new VariableViewModel(userInputVariables, userVar);
            userInputVariables.Add(variableViewModel);
        }


        /// <summary>
        /// Only an item in the collection can be deleted, so null or foreign arguments disable the
        /// command.
        /// </summary>
        protected virtual bool CanDeleteUserInputVariableExecute(object obj)
        {
            return userInputVariables.Contains(obj as VariableViewModel);
        }

        /// <summary>
        /// The variable is removed from the formula input item first, and then from the bound
        /// collection.
        /// </summary>
        protected virtual void DeleteUserInputVariableExecute(object obj)
        {
            VariableViewModel variable = obj as VariableViewModel;
            if (variable != null)
            {
                this.Parameter.FormulaInputItem.DeleteVariable(variable.UserVariableConfig);
                userInputVariables.Remove(variable);
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Builds a short-lived calculation over the formula input item and runs it. It then copies
        /// the error flag and message onto the parameter and disposes the calculation.
        /// </summary>
        private void CheckErrors()
        {
            var calc = new FormulaTransmitFrameCalculationItem(Parameter.FormulaInputItem);
            calc.CalculateValue();
            Parameter.FormulaError = calc.CurrentModule.Error;
            Parameter.FormulaErrorMessage = calc.CurrentModule.ErrorMessage;
            calc.Dispose();
        }
        #endregion // private methods
    }
}
