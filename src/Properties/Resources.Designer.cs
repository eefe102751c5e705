namespace CanSnifferWPF.Properties
{
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CanSnifferWPF.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string AddButton
        {
            get
            {
                return ResourceManager.GetString("AddButton", resourceCulture);
            }
        }

        public static string AddByteData
        {
            get
            {
                return ResourceManager.GetString("AddByteData", resourceCulture);
            }
        }

        public static string AddGroupCommand
        {
            get
            {
                return ResourceManager.GetString("AddGroupCommand", resourceCulture);
            }
        }

        public static string AddGroupToMainNode
        {
            get
            {
                return ResourceManager.GetString("AddGroupToMainNode", resourceCulture);
            }
        }

        public static string AddParameter
        {
            get
            {
                return ResourceManager.GetString("AddParameter", resourceCulture);
            }
        }

        public static string AddReceiveParameterCommand
        {
            get
            {
                return ResourceManager.GetString("AddReceiveParameterCommand", resourceCulture);
            }
        }

        public static string AddSendersFromParameters
        {
            get
            {
                return ResourceManager.GetString("AddSendersFromParameters", resourceCulture);
            }
        }

        public static string AddToFilters
        {
            get
            {
                return ResourceManager.GetString("AddToFilters", resourceCulture);
            }
        }

        public static string AddTransmitParameterCommand
        {
            get
            {
                return ResourceManager.GetString("AddTransmitParameterCommand", resourceCulture);
            }
        }

        public static string AddVariable
        {
            get
            {
                return ResourceManager.GetString("AddVariable", resourceCulture);
            }
        }

        public static string All
        {
            get
            {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        public static string AllDeleteQuestion
        {
            get
            {
                return ResourceManager.GetString("AllDeleteQuestion", resourceCulture);
            }
        }

        public static string AllDeleteTitle
        {
            get
            {
                return ResourceManager.GetString("AllDeleteTitle", resourceCulture);
            }
        }

        public static string AllDirectionToolTip
        {
            get
            {
                return ResourceManager.GetString("AllDirectionToolTip", resourceCulture);
            }
        }

        public static string AllFiles
        {
            get
            {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }

        public static string AnalogControlRes
        {
            get
            {
                return ResourceManager.GetString("AnalogControlRes", resourceCulture);
            }
        }

        public static string AreYouSure
        {
            get
            {
                return ResourceManager.GetString("AreYouSure", resourceCulture);
            }
        }

        public static string Attribution
        {
            get
            {
                return ResourceManager.GetString("Attribution", resourceCulture);
            }
        }

        public static string BlueTooth
        {
            get
            {
                return ResourceManager.GetString("BlueTooth", resourceCulture);
            }
        }

        public static string BootLoaderConnecting
        {
            get
            {
                return ResourceManager.GetString("BootLoaderConnecting", resourceCulture);
            }
        }

        public static string BootLoaderConnectionFailure
        {
            get
            {
                return ResourceManager.GetString("BootLoaderConnectionFailure", resourceCulture);
            }
        }

        public static string BootLoaderInProgress
        {
            get
            {
                return ResourceManager.GetString("BootLoaderInProgress", resourceCulture);
            }
        }

        public static string BootLoaderLoadError
        {
            get
            {
                return ResourceManager.GetString("BootLoaderLoadError", resourceCulture);
            }
        }

        public static string BootLoaderReassuranceQuestion
        {
            get
            {
                return ResourceManager.GetString("BootLoaderReassuranceQuestion", resourceCulture);
            }
        }

        public static string BootLoaderReassuranceQuestionTitle
        {
            get
            {
                return ResourceManager.GetString("BootLoaderReassuranceQuestionTitle", resourceCulture);
            }
        }

        public static string BootLoaderShowButton
        {
            get
            {
                return ResourceManager.GetString("BootLoaderShowButton", resourceCulture);
            }
        }

        public static string BootLoaderSuccess
        {
            get
            {
                return ResourceManager.GetString("BootLoaderSuccess", resourceCulture);
            }
        }

        public static string Byte
        {
            get
            {
                return ResourceManager.GetString("Byte", resourceCulture);
            }
        }

        public static string ByteNumber
        {
            get
            {
                return ResourceManager.GetString("ByteNumber", resourceCulture);
            }
        }

        public static string ByteSeparation
        {
            get
            {
                return ResourceManager.GetString("ByteSeparation", resourceCulture);
            }
        }

        public static string CANComboBoxToolTip
        {
            get
            {
                return ResourceManager.GetString("CANComboBoxToolTip", resourceCulture);
            }
        }

        public static string CANDataByteBinaryDisplay
        {
            get
            {
                return ResourceManager.GetString("CANDataByteBinaryDisplay", resourceCulture);
            }
        }

        public static string CANDataByteHexadecimalDisplay
        {
            get
            {
                return ResourceManager.GetString("CANDataByteHexadecimalDisplay", resourceCulture);
            }
        }

        public static string CANDataPanel
        {
            get
            {
                return ResourceManager.GetString("CANDataPanel", resourceCulture);
            }
        }

        public static string CANFrame
        {
            get
            {
                return ResourceManager.GetString("CANFrame", resourceCulture);
            }
        }

        public static string CANHeaderBinaryDisplay
        {
            get
            {
                return ResourceManager.GetString("CANHeaderBinaryDisplay", resourceCulture);
            }
        }

        public static string CANHeaderHexadecimalDisplay
        {
            get
            {
                return ResourceManager.GetString("CANHeaderHexadecimalDisplay", resourceCulture);
            }
        }

        public static string CanSpeedLabel
        {
            get
            {
                return ResourceManager.GetString("CanSpeedLabel", resourceCulture);
            }
        }

        public static string CheckAllButton
        {
            get
            {
                return ResourceManager.GetString("CheckAllButton", resourceCulture);
            }
        }

        public static string ChooseDashboardView
        {
            get
            {
                return ResourceManager.GetString("ChooseDashboardView", resourceCulture);
            }
        }

        public static string ChooseDevice
        {
            get
            {
                return ResourceManager.GetString("ChooseDevice", resourceCulture);
            }
        }

        public static string ChooseParameterGroup
        {
            get
            {
                return ResourceManager.GetString("ChooseParameterGroup", resourceCulture);
            }
        }

        public static string ClearButton
        {
            get
            {
                return ResourceManager.GetString("ClearButton", resourceCulture);
            }
        }

        public static string ClearToolTip
        {
            get
            {
                return ResourceManager.GetString("ClearToolTip", resourceCulture);
            }
        }

        public static string Close
        {
            get
            {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        public static string COMColumn
        {
            get
            {
                return ResourceManager.GetString("COMColumn", resourceCulture);
            }
        }

        public static string CommandSyntaxLabel
        {
            get
            {
                return ResourceManager.GetString("CommandSyntaxLabel", resourceCulture);
            }
        }

        public static string CommentColumn
        {
            get
            {
                return ResourceManager.GetString("CommentColumn", resourceCulture);
            }
        }

        public static string CommentTextBox
        {
            get
            {
                return ResourceManager.GetString("CommentTextBox", resourceCulture);
            }
        }

        public static string CommentToolTip
        {
            get
            {
                return ResourceManager.GetString("CommentToolTip", resourceCulture);
            }
        }

        public static string COMPortErrorMessageBox
        {
            get
            {
                return ResourceManager.GetString("COMPortErrorMessageBox", resourceCulture);
            }
        }

        public static string COMToolTip
        {
            get
            {
                return ResourceManager.GetString("COMToolTip", resourceCulture);
            }
        }

        public static string ConfigurationFileLabel
        {
            get
            {
                return ResourceManager.GetString("ConfigurationFileLabel", resourceCulture);
            }
        }

        public static string ConfigurationLoadError
        {
            get
            {
                return ResourceManager.GetString("ConfigurationLoadError", resourceCulture);
            }
        }

        public static string ConfigurationLoadErrorInfo
        {
            get
            {
                return ResourceManager.GetString("ConfigurationLoadErrorInfo", resourceCulture);
            }
        }

        public static string ConfigurationNewMessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("ConfigurationNewMessageBoxTitle", resourceCulture);
            }
        }

        public static string ConfigurationNewQuestion
        {
            get
            {
                return ResourceManager.GetString("ConfigurationNewQuestion", resourceCulture);
            }
        }

        public static string ConfigurationNewTitle
        {
            get
            {
                return ResourceManager.GetString("ConfigurationNewTitle", resourceCulture);
            }
        }

        public static string ConfigurationSave
        {
            get
            {
                return ResourceManager.GetString("ConfigurationSave", resourceCulture);
            }
        }

        public static string ConfigurationSaved
        {
            get
            {
                return ResourceManager.GetString("ConfigurationSaved", resourceCulture);
            }
        }

        public static string ConfigurationSaveError
        {
            get
            {
                return ResourceManager.GetString("ConfigurationSaveError", resourceCulture);
            }
        }

        public static string ConfigurationSaveErrorInfo
        {
            get
            {
                return ResourceManager.GetString("ConfigurationSaveErrorInfo", resourceCulture);
            }
        }

        public static string ConfigurationSaveQuestion
        {
            get
            {
                return ResourceManager.GetString("ConfigurationSaveQuestion", resourceCulture);
            }
        }

        public static string ConnectionButton
        {
            get
            {
                return ResourceManager.GetString("ConnectionButton", resourceCulture);
            }
        }

        public static string ConnectionSettings
        {
            get
            {
                return ResourceManager.GetString("ConnectionSettings", resourceCulture);
            }
        }

        public static string ConnectionTab
        {
            get
            {
                return ResourceManager.GetString("ConnectionTab", resourceCulture);
            }
        }

        public static string ConnectToolTip
        {
            get
            {
                return ResourceManager.GetString("ConnectToolTip", resourceCulture);
            }
        }

        public static string Copy
        {
            get
            {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }

        public static string CopyButton
        {
            get
            {
                return ResourceManager.GetString("CopyButton", resourceCulture);
            }
        }

        public static string CopyToolTip
        {
            get
            {
                return ResourceManager.GetString("CopyToolTip", resourceCulture);
            }
        }

        public static string CountColumn
        {
            get
            {
                return ResourceManager.GetString("CountColumn", resourceCulture);
            }
        }

        public static string Create
        {
            get
            {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }

        public static string CurrentPageButton
        {
            get
            {
                return ResourceManager.GetString("CurrentPageButton", resourceCulture);
            }
        }

        public static string CurrentPageComboBox
        {
            get
            {
                return ResourceManager.GetString("CurrentPageComboBox", resourceCulture);
            }
        }

        public static string Cut
        {
            get
            {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }

        public static string Dashboard
        {
            get
            {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }

        public static string DashboardCategoryAdvanced
        {
            get
            {
                return ResourceManager.GetString("DashboardCategoryAdvanced", resourceCulture);
            }
        }

        public static string DashboardCategoryBasic
        {
            get
            {
                return ResourceManager.GetString("DashboardCategoryBasic", resourceCulture);
            }
        }

        public static string DashboardCategoryParameters
        {
            get
            {
                return ResourceManager.GetString("DashboardCategoryParameters", resourceCulture);
            }
        }

        public static string DashboardCategoryView
        {
            get
            {
                return ResourceManager.GetString("DashboardCategoryView", resourceCulture);
            }
        }

        public static string DashboardDisplayChangeStep
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayChangeStep", resourceCulture);
            }
        }

        public static string DashboardDisplayFontColor
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayFontColor", resourceCulture);
            }
        }

        public static string DashboardDisplayFontSize
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayFontSize", resourceCulture);
            }
        }

        public static string DashboardDisplayHeader
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayHeader", resourceCulture);
            }
        }

        public static string DashboardDisplayNameBackground
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameBackground", resourceCulture);
            }
        }

        public static string DashboardDisplayNameChannel
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameChannel", resourceCulture);
            }
        }

        public static string DashboardDisplayNameDataFormat
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameDataFormat", resourceCulture);
            }
        }

        public static string DashboardDisplayNameDescription
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameDescription", resourceCulture);
            }
        }

        public static string DashboardDisplayNameForeground
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameForeground", resourceCulture);
            }
        }

        public static string DashboardDisplayNameHeight
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameHeight", resourceCulture);
            }
        }

        public static string DashboardDisplayNameLineColor
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameLineColor", resourceCulture);
            }
        }

        public static string DashboardDisplayNameLocalMax
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameLocalMax", resourceCulture);
            }
        }

        public static string DashboardDisplayNameLocalMin
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameLocalMin", resourceCulture);
            }
        }

        public static string DashboardDisplayNameMarkerNumber
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameMarkerNumber", resourceCulture);
            }
        }

        public static string DashboardDisplayNameMinorMarkerNumber
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameMinorMarkerNumber", resourceCulture);
            }
        }

        public static string DashboardDisplayNameUseLocalRange
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameUseLocalRange", resourceCulture);
            }
        }

        public static string DashboardDisplayNameWidth
        {
            get
            {
                return ResourceManager.GetString("DashboardDisplayNameWidth", resourceCulture);
            }
        }

        public static string DashboardExport
        {
            get
            {
                return ResourceManager.GetString("DashboardExport", resourceCulture);
            }
        }

        public static string DashboardImport
        {
            get
            {
                return ResourceManager.GetString("DashboardImport", resourceCulture);
            }
        }

        public static string DataColumn
        {
            get
            {
                return ResourceManager.GetString("DataColumn", resourceCulture);
            }
        }

        public static string DataFieldLabel
        {
            get
            {
                return ResourceManager.GetString("DataFieldLabel", resourceCulture);
            }
        }

        public static string DataFilterToolTip
        {
            get
            {
                return ResourceManager.GetString("DataFilterToolTip", resourceCulture);
            }
        }

        public static string DataPagesGroupBox
        {
            get
            {
                return ResourceManager.GetString("DataPagesGroupBox", resourceCulture);
            }
        }

        public static string DataTab
        {
            get
            {
                return ResourceManager.GetString("DataTab", resourceCulture);
            }
        }

        public static string DataToolTip
        {
            get
            {
                return ResourceManager.GetString("DataToolTip", resourceCulture);
            }
        }

        public static string DecimalNotation
        {
            get
            {
                return ResourceManager.GetString("DecimalNotation", resourceCulture);
            }
        }

        public static string DeleteButton
        {
            get
            {
                return ResourceManager.GetString("DeleteButton", resourceCulture);
            }
        }

        public static string DeleteFormulaToolTip
        {
            get
            {
                return ResourceManager.GetString("DeleteFormulaToolTip", resourceCulture);
            }
        }

        public static string Description
        {
            get
            {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        public static string DeviceColumn
        {
            get
            {
                return ResourceManager.GetString("DeviceColumn", resourceCulture);
            }
        }

        public static string DeviceSaveError
        {
            get
            {
                return ResourceManager.GetString("DeviceSaveError", resourceCulture);
            }
        }

        public static string DeviceSaveErrorInfo
        {
            get
            {
                return ResourceManager.GetString("DeviceSaveErrorInfo", resourceCulture);
            }
        }

        public static string DeviceScanning
        {
            get
            {
                return ResourceManager.GetString("DeviceScanning", resourceCulture);
            }
        }

        public static string DFUCalmeliaFiles
        {
            get
            {
                return ResourceManager.GetString("DFUCalmeliaFiles", resourceCulture);
            }
        }

        public static string DFUFiles
        {
            get
            {
                return ResourceManager.GetString("DFUFiles", resourceCulture);
            }
        }

        public static string Dictionary
        {
            get
            {
                return ResourceManager.GetString("Dictionary", resourceCulture);
            }
        }

        public static string DigitalSendControlRes
        {
            get
            {
                return ResourceManager.GetString("DigitalSendControlRes", resourceCulture);
            }
        }

        public static string DigtalControlRes
        {
            get
            {
                return ResourceManager.GetString("DigtalControlRes", resourceCulture);
            }
        }

        public static string DisconnectionButton
        {
            get
            {
                return ResourceManager.GetString("DisconnectionButton", resourceCulture);
            }
        }

        public static string DisconnectToolTip
        {
            get
            {
                return ResourceManager.GetString("DisconnectToolTip", resourceCulture);
            }
        }

        public static string EditButton
        {
            get
            {
                return ResourceManager.GetString("EditButton", resourceCulture);
            }
        }

        public static string ElementDeleteQuestion
        {
            get
            {
                return ResourceManager.GetString("ElementDeleteQuestion", resourceCulture);
            }
        }

        public static string EnabledCheckBox
        {
            get
            {
                return ResourceManager.GetString("EnabledCheckBox", resourceCulture);
            }
        }

        public static string English
        {
            get
            {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }

        public static string Error
        {
            get
            {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        public static string ExamlaryCANDataToolTip
        {
            get
            {
                return ResourceManager.GetString("ExamlaryCANDataToolTip", resourceCulture);
            }
        }

        public static string ExamplaryCANData
        {
            get
            {
                return ResourceManager.GetString("ExamplaryCANData", resourceCulture);
            }
        }

        public static string ExamplaryValue
        {
            get
            {
                return ResourceManager.GetString("ExamplaryValue", resourceCulture);
            }
        }

        public static string Export
        {
            get
            {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }

        public static string ExportFileDialog
        {
            get
            {
                return ResourceManager.GetString("ExportFileDialog", resourceCulture);
            }
        }

        public static string ExtraOptionsToolTip
        {
            get
            {
                return ResourceManager.GetString("ExtraOptionsToolTip", resourceCulture);
            }
        }

        public static string FastSending
        {
            get
            {
                return ResourceManager.GetString("FastSending", resourceCulture);
            }
        }

        public static string FilterAllowRadioButton
        {
            get
            {
                return ResourceManager.GetString("FilterAllowRadioButton", resourceCulture);
            }
        }

        public static string FilterAllowToolTip
        {
            get
            {
                return ResourceManager.GetString("FilterAllowToolTip", resourceCulture);
            }
        }

        public static string FilterGroupBox
        {
            get
            {
                return ResourceManager.GetString("FilterGroupBox", resourceCulture);
            }
        }

        public static string FilterHelp11BitHeader
        {
            get
            {
                return ResourceManager.GetString("FilterHelp11BitHeader", resourceCulture);
            }
        }

        public static string FilterHelp29BitHeader
        {
            get
            {
                return ResourceManager.GetString("FilterHelp29BitHeader", resourceCulture);
            }
        }

        public static string FilterHelpAnyCharacter
        {
            get
            {
                return ResourceManager.GetString("FilterHelpAnyCharacter", resourceCulture);
            }
        }

        public static string FilterHelpBinaryFormat
        {
            get
            {
                return ResourceManager.GetString("FilterHelpBinaryFormat", resourceCulture);
            }
        }

        public static string FilterHelpComment
        {
            get
            {
                return ResourceManager.GetString("FilterHelpComment", resourceCulture);
            }
        }

        public static string FilterHelpSequenceOfCharacter
        {
            get
            {
                return ResourceManager.GetString("FilterHelpSequenceOfCharacter", resourceCulture);
            }
        }

        public static string FilterHelpTitle
        {
            get
            {
                return ResourceManager.GetString("FilterHelpTitle", resourceCulture);
            }
        }

        public static string FilterLoadToolTip
        {
            get
            {
                return ResourceManager.GetString("FilterLoadToolTip", resourceCulture);
            }
        }

        public static string FilterNoneRadioButton
        {
            get
            {
                return ResourceManager.GetString("FilterNoneRadioButton", resourceCulture);
            }
        }

        public static string FilterRejectRadioButton
        {
            get
            {
                return ResourceManager.GetString("FilterRejectRadioButton", resourceCulture);
            }
        }

        public static string FilterRejectToolTip
        {
            get
            {
                return ResourceManager.GetString("FilterRejectToolTip", resourceCulture);
            }
        }

        public static string FilterSaveToolTip
        {
            get
            {
                return ResourceManager.GetString("FilterSaveToolTip", resourceCulture);
            }
        }

        public static string FiltersTab
        {
            get
            {
                return ResourceManager.GetString("FiltersTab", resourceCulture);
            }
        }

        public static string FilterTurnOffToolTip
        {
            get
            {
                return ResourceManager.GetString("FilterTurnOffToolTip", resourceCulture);
            }
        }

        public static string FirmwareColumn
        {
            get
            {
                return ResourceManager.GetString("FirmwareColumn", resourceCulture);
            }
        }

        public static string FormulaColumn
        {
            get
            {
                return ResourceManager.GetString("FormulaColumn", resourceCulture);
            }
        }

        public static string FormulaDataFilterLabel
        {
            get
            {
                return ResourceManager.GetString("FormulaDataFilterLabel", resourceCulture);
            }
        }

        public static string FormulaHeaderFilterLabel
        {
            get
            {
                return ResourceManager.GetString("FormulaHeaderFilterLabel", resourceCulture);
            }
        }

        public static string FormulaTab
        {
            get
            {
                return ResourceManager.GetString("FormulaTab", resourceCulture);
            }
        }

        public static string FormulaUsage
        {
            get
            {
                return ResourceManager.GetString("FormulaUsage", resourceCulture);
            }
        }

        public static string FormulaVariableColumn
        {
            get
            {
                return ResourceManager.GetString("FormulaVariableColumn", resourceCulture);
            }
        }

        public static string FrameSourceGroupBox
        {
            get
            {
                return ResourceManager.GetString("FrameSourceGroupBox", resourceCulture);
            }
        }

        public static string FreezeCheckBox
        {
            get
            {
                return ResourceManager.GetString("FreezeCheckBox", resourceCulture);
            }
        }

        public static string GroupBoxControlRes
        {
            get
            {
                return ResourceManager.GetString("GroupBoxControlRes", resourceCulture);
            }
        }

        public static string HeaderAndDataColumn
        {
            get
            {
                return ResourceManager.GetString("HeaderAndDataColumn", resourceCulture);
            }
        }

        public static string HeaderColumn
        {
            get
            {
                return ResourceManager.GetString("HeaderColumn", resourceCulture);
            }
        }

        public static string HeaderFilterToolTip
        {
            get
            {
                return ResourceManager.GetString("HeaderFilterToolTip", resourceCulture);
            }
        }

        public static string HexadecimalNotation
        {
            get
            {
                return ResourceManager.GetString("HexadecimalNotation", resourceCulture);
            }
        }

        public static string HitLabel
        {
            get
            {
                return ResourceManager.GetString("HitLabel", resourceCulture);
            }
        }

        public static string ImageAddGroup
        {
            get
            {
                return ResourceManager.GetString("ImageAddGroup", resourceCulture);
            }
        }

        public static string ImageAddHeader
        {
            get
            {
                return ResourceManager.GetString("ImageAddHeader", resourceCulture);
            }
        }

        public static string ImageAddParameter
        {
            get
            {
                return ResourceManager.GetString("ImageAddParameter", resourceCulture);
            }
        }

        public static string ImageAllSourceFrame
        {
            get
            {
                return ResourceManager.GetString("ImageAllSourceFrame", resourceCulture);
            }
        }

        public static string ImageCopy
        {
            get
            {
                return ResourceManager.GetString("ImageCopy", resourceCulture);
            }
        }

        public static string ImageCut
        {
            get
            {
                return ResourceManager.GetString("ImageCut", resourceCulture);
            }
        }

        public static string ImageDelete
        {
            get
            {
                return ResourceManager.GetString("ImageDelete", resourceCulture);
            }
        }

        public static string ImageExport
        {
            get
            {
                return ResourceManager.GetString("ImageExport", resourceCulture);
            }
        }

        public static string ImageGroup
        {
            get
            {
                return ResourceManager.GetString("ImageGroup", resourceCulture);
            }
        }

        public static string ImageImport
        {
            get
            {
                return ResourceManager.GetString("ImageImport", resourceCulture);
            }
        }

        public static string ImageInFrame
        {
            get
            {
                return ResourceManager.GetString("ImageInFrame", resourceCulture);
            }
        }

        public static string ImageOutFrame
        {
            get
            {
                return ResourceManager.GetString("ImageOutFrame", resourceCulture);
            }
        }

        public static string ImageParameter
        {
            get
            {
                return ResourceManager.GetString("ImageParameter", resourceCulture);
            }
        }

        public static string ImagePaste
        {
            get
            {
                return ResourceManager.GetString("ImagePaste", resourceCulture);
            }
        }

        public static string ImageRedo
        {
            get
            {
                return ResourceManager.GetString("ImageRedo", resourceCulture);
            }
        }

        public static string ImageUndo
        {
            get
            {
                return ResourceManager.GetString("ImageUndo", resourceCulture);
            }
        }

        public static string Import
        {
            get
            {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }

        public static string ImportFileDialog
        {
            get
            {
                return ResourceManager.GetString("ImportFileDialog", resourceCulture);
            }
        }

        public static string ImportParameterError
        {
            get
            {
                return ResourceManager.GetString("ImportParameterError", resourceCulture);
            }
        }

        public static string ImportParameterErrorMessage
        {
            get
            {
                return ResourceManager.GetString("ImportParameterErrorMessage", resourceCulture);
            }
        }

        public static string InDirectionToolTip
        {
            get
            {
                return ResourceManager.GetString("InDirectionToolTip", resourceCulture);
            }
        }

        public static string IntegerNumber
        {
            get
            {
                return ResourceManager.GetString("IntegerNumber", resourceCulture);
            }
        }

        public static string IntervalToolTip
        {
            get
            {
                return ResourceManager.GetString("IntervalToolTip", resourceCulture);
            }
        }

        public static string LanguageChoice
        {
            get
            {
                return ResourceManager.GetString("LanguageChoice", resourceCulture);
            }
        }

        public static string LoadButton
        {
            get
            {
                return ResourceManager.GetString("LoadButton", resourceCulture);
            }
        }

        public static string LoadConfigTitle
        {
            get
            {
                return ResourceManager.GetString("LoadConfigTitle", resourceCulture);
            }
        }

        public static string LoadDataLabel
        {
            get
            {
                return ResourceManager.GetString("LoadDataLabel", resourceCulture);
            }
        }

        public static string LoadFileToolTip
        {
            get
            {
                return ResourceManager.GetString("LoadFileToolTip", resourceCulture);
            }
        }

        public static string LoadProgram
        {
            get
            {
                return ResourceManager.GetString("LoadProgram", resourceCulture);
            }
        }

        public static string LongHeaderToolTip
        {
            get
            {
                return ResourceManager.GetString("LongHeaderToolTip", resourceCulture);
            }
        }

        public static string LoopCheckBox
        {
            get
            {
                return ResourceManager.GetString("LoopCheckBox", resourceCulture);
            }
        }

        public static string LoopColumn
        {
            get
            {
                return ResourceManager.GetString("LoopColumn", resourceCulture);
            }
        }

        public static string MainNode
        {
            get
            {
                return ResourceManager.GetString("MainNode", resourceCulture);
            }
        }

        public static string Maximize
        {
            get
            {
                return ResourceManager.GetString("Maximize", resourceCulture);
            }
        }

        public static string MaxValue
        {
            get
            {
                return ResourceManager.GetString("MaxValue", resourceCulture);
            }
        }

        public static string Minimize
        {
            get
            {
                return ResourceManager.GetString("Minimize", resourceCulture);
            }
        }

        public static string MinValue
        {
            get
            {
                return ResourceManager.GetString("MinValue", resourceCulture);
            }
        }

        public static string MultiFrameSwitch
        {
            get
            {
                return ResourceManager.GetString("MultiFrameSwitch", resourceCulture);
            }
        }

        public static string MultiFrameTab
        {
            get
            {
                return ResourceManager.GetString("MultiFrameTab", resourceCulture);
            }
        }

        public static string Name
        {
            get
            {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        public static string NaturalNumber
        {
            get
            {
                return ResourceManager.GetString("NaturalNumber", resourceCulture);
            }
        }

        public static string NewButton
        {
            get
            {
                return ResourceManager.GetString("NewButton", resourceCulture);
            }
        }

        public static string NewGroup
        {
            get
            {
                return ResourceManager.GetString("NewGroup", resourceCulture);
            }
        }

        public static string NewLayout
        {
            get
            {
                return ResourceManager.GetString("NewLayout", resourceCulture);
            }
        }

        public static string NewParameter
        {
            get
            {
                return ResourceManager.GetString("NewParameter", resourceCulture);
            }
        }

        public static string NextPageButton
        {
            get
            {
                return ResourceManager.GetString("NextPageButton", resourceCulture);
            }
        }

        public static string NoDevice
        {
            get
            {
                return ResourceManager.GetString("NoDevice", resourceCulture);
            }
        }

        public static string NoneLanguage
        {
            get
            {
                return ResourceManager.GetString("NoneLanguage", resourceCulture);
            }
        }

        public static string NotAvailable
        {
            get
            {
                return ResourceManager.GetString("NotAvailable", resourceCulture);
            }
        }

        public static string OldLayout
        {
            get
            {
                return ResourceManager.GetString("OldLayout", resourceCulture);
            }
        }

        public static string OutDirectionToolTip
        {
            get
            {
                return ResourceManager.GetString("OutDirectionToolTip", resourceCulture);
            }
        }

        public static string PanelAddToolTip
        {
            get
            {
                return ResourceManager.GetString("PanelAddToolTip", resourceCulture);
            }
        }

        public static string PanelDeleteToolTip
        {
            get
            {
                return ResourceManager.GetString("PanelDeleteToolTip", resourceCulture);
            }
        }

        public static string PanelEditing
        {
            get
            {
                return ResourceManager.GetString("PanelEditing", resourceCulture);
            }
        }

        public static string PanelMaxToolTip
        {
            get
            {
                return ResourceManager.GetString("PanelMaxToolTip", resourceCulture);
            }
        }

        public static string PanelRemovalError
        {
            get
            {
                return ResourceManager.GetString("PanelRemovalError", resourceCulture);
            }
        }

        public static string PanelRemovalQuestion
        {
            get
            {
                return ResourceManager.GetString("PanelRemovalQuestion", resourceCulture);
            }
        }

        public static string PanelRemovalTitle
        {
            get
            {
                return ResourceManager.GetString("PanelRemovalTitle", resourceCulture);
            }
        }

        public static string PanelView
        {
            get
            {
                return ResourceManager.GetString("PanelView", resourceCulture);
            }
        }

        public static string Parameter
        {
            get
            {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }

        public static string ParameterAutoReset
        {
            get
            {
                return ResourceManager.GetString("ParameterAutoReset", resourceCulture);
            }
        }

        public static string ParameterCANData
        {
            get
            {
                return ResourceManager.GetString("ParameterCANData", resourceCulture);
            }
        }

        public static string ParameterCANHeader
        {
            get
            {
                return ResourceManager.GetString("ParameterCANHeader", resourceCulture);
            }
        }

        public static string ParameterFormulaError
        {
            get
            {
                return ResourceManager.GetString("ParameterFormulaError", resourceCulture);
            }
        }

        public static string ParameterFormulaOK
        {
            get
            {
                return ResourceManager.GetString("ParameterFormulaOK", resourceCulture);
            }
        }

        public static string ParameterFormulaToolTip
        {
            get
            {
                return ResourceManager.GetString("ParameterFormulaToolTip", resourceCulture);
            }
        }

        public static string ParameterRecommendedNameLength
        {
            get
            {
                return ResourceManager.GetString("ParameterRecommendedNameLength", resourceCulture);
            }
        }

        public static string Parameters
        {
            get
            {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }

        public static string ParameterSending
        {
            get
            {
                return ResourceManager.GetString("ParameterSending", resourceCulture);
            }
        }

        public static string ParameterSendSettings
        {
            get
            {
                return ResourceManager.GetString("ParameterSendSettings", resourceCulture);
            }
        }

        public static string ParametersGroupChoice
        {
            get
            {
                return ResourceManager.GetString("ParametersGroupChoice", resourceCulture);
            }
        }

        public static string ParametersWindowTitle
        {
            get
            {
                return ResourceManager.GetString("ParametersWindowTitle", resourceCulture);
            }
        }

        public static string ParameterTest
        {
            get
            {
                return ResourceManager.GetString("ParameterTest", resourceCulture);
            }
        }

        public static string ParameterTransmitHelp
        {
            get
            {
                return ResourceManager.GetString("ParameterTransmitHelp", resourceCulture);
            }
        }

        public static string Paste
        {
            get
            {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }

        public static string PerformanceReason
        {
            get
            {
                return ResourceManager.GetString("PerformanceReason", resourceCulture);
            }
        }

        public static string Polish
        {
            get
            {
                return ResourceManager.GetString("Polish", resourceCulture);
            }
        }

        public static string PrevPageButton
        {
            get
            {
                return ResourceManager.GetString("PrevPageButton", resourceCulture);
            }
        }

        public static string RealNumber
        {
            get
            {
                return ResourceManager.GetString("RealNumber", resourceCulture);
            }
        }

        public static string Received
        {
            get
            {
                return ResourceManager.GetString("Received", resourceCulture);
            }
        }

        public static string ReceivedData
        {
            get
            {
                return ResourceManager.GetString("ReceivedData", resourceCulture);
            }
        }

        public static string ReceivedDataTextBox
        {
            get
            {
                return ResourceManager.GetString("ReceivedDataTextBox", resourceCulture);
            }
        }

        public static string ReceivedHeader
        {
            get
            {
                return ResourceManager.GetString("ReceivedHeader", resourceCulture);
            }
        }

        public static string ReceivedHeaderTextBox
        {
            get
            {
                return ResourceManager.GetString("ReceivedHeaderTextBox", resourceCulture);
            }
        }

        public static string Redo
        {
            get
            {
                return ResourceManager.GetString("Redo", resourceCulture);
            }
        }

        public static string ReqControlRes
        {
            get
            {
                return ResourceManager.GetString("ReqControlRes", resourceCulture);
            }
        }

        public static string ResponseData
        {
            get
            {
                return ResourceManager.GetString("ResponseData", resourceCulture);
            }
        }

        public static string ResponseDataTextBox
        {
            get
            {
                return ResourceManager.GetString("ResponseDataTextBox", resourceCulture);
            }
        }

        public static string ResponseHeader
        {
            get
            {
                return ResourceManager.GetString("ResponseHeader", resourceCulture);
            }
        }

        public static string ResponseHeaderTextBox
        {
            get
            {
                return ResourceManager.GetString("ResponseHeaderTextBox", resourceCulture);
            }
        }

        public static string ResponseTab
        {
            get
            {
                return ResourceManager.GetString("ResponseTab", resourceCulture);
            }
        }

        public static string ResponseUsage
        {
            get
            {
                return ResourceManager.GetString("ResponseUsage", resourceCulture);
            }
        }

        public static string Restore
        {
            get
            {
                return ResourceManager.GetString("Restore", resourceCulture);
            }
        }

        public static string RPM
        {
            get
            {
                return ResourceManager.GetString("RPM", resourceCulture);
            }
        }

        public static string RPS
        {
            get
            {
                return ResourceManager.GetString("RPS", resourceCulture);
            }
        }

        public static string SaveAsButton
        {
            get
            {
                return ResourceManager.GetString("SaveAsButton", resourceCulture);
            }
        }

        public static string SaveButton
        {
            get
            {
                return ResourceManager.GetString("SaveButton", resourceCulture);
            }
        }

        public static string SaveConfigTitle
        {
            get
            {
                return ResourceManager.GetString("SaveConfigTitle", resourceCulture);
            }
        }

        public static string SaveSendersToParameters
        {
            get
            {
                return ResourceManager.GetString("SaveSendersToParameters", resourceCulture);
            }
        }

        public static string SaveToolTip
        {
            get
            {
                return ResourceManager.GetString("SaveToolTip", resourceCulture);
            }
        }

        public static string ScanButton
        {
            get
            {
                return ResourceManager.GetString("ScanButton", resourceCulture);
            }
        }

        public static string ScanToolTip
        {
            get
            {
                return ResourceManager.GetString("ScanToolTip", resourceCulture);
            }
        }

        public static string ScriptHelp
        {
            get
            {
                return ResourceManager.GetString("ScriptHelp", resourceCulture);
            }
        }

        public static string ScriptHelpTab
        {
            get
            {
                return ResourceManager.GetString("ScriptHelpTab", resourceCulture);
            }
        }

        public static string ScriptHelpWindowTitle
        {
            get
            {
                return ResourceManager.GetString("ScriptHelpWindowTitle", resourceCulture);
            }
        }

        public static string ScriptLimitedLoopSendingCommand
        {
            get
            {
                return ResourceManager.GetString("ScriptLimitedLoopSendingCommand", resourceCulture);
            }
        }

        public static string ScriptLimitedSendingCommand
        {
            get
            {
                return ResourceManager.GetString("ScriptLimitedSendingCommand", resourceCulture);
            }
        }

        public static string ScriptLoadNotAvailableToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptLoadNotAvailableToolTip", resourceCulture);
            }
        }

        public static string ScriptLoadToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptLoadToolTip", resourceCulture);
            }
        }

        public static string ScriptLoopCheckBox
        {
            get
            {
                return ResourceManager.GetString("ScriptLoopCheckBox", resourceCulture);
            }
        }

        public static string ScriptLoopSendingCommand
        {
            get
            {
                return ResourceManager.GetString("ScriptLoopSendingCommand", resourceCulture);
            }
        }

        public static string ScriptLoopToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptLoopToolTip", resourceCulture);
            }
        }

        public static string ScriptOpenTitle
        {
            get
            {
                return ResourceManager.GetString("ScriptOpenTitle", resourceCulture);
            }
        }

        public static string ScriptReceiveHeaderAndDataCommand
        {
            get
            {
                return ResourceManager.GetString("ScriptReceiveHeaderAndDataCommand", resourceCulture);
            }
        }

        public static string ScriptReceiveHeaderCommand
        {
            get
            {
                return ResourceManager.GetString("ScriptReceiveHeaderCommand", resourceCulture);
            }
        }

        public static string ScriptSaveTitle
        {
            get
            {
                return ResourceManager.GetString("ScriptSaveTitle", resourceCulture);
            }
        }

        public static string ScriptSaveToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptSaveToolTip", resourceCulture);
            }
        }

        public static string ScriptSendingCommand
        {
            get
            {
                return ResourceManager.GetString("ScriptSendingCommand", resourceCulture);
            }
        }

        public static string ScriptSilentModeInfo
        {
            get
            {
                return ResourceManager.GetString("ScriptSilentModeInfo", resourceCulture);
            }
        }

        public static string ScriptSilentModeToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptSilentModeToolTip", resourceCulture);
            }
        }

        public static string ScriptStartButton
        {
            get
            {
                return ResourceManager.GetString("ScriptStartButton", resourceCulture);
            }
        }

        public static string ScriptStartDisabledMessageBox
        {
            get
            {
                return ResourceManager.GetString("ScriptStartDisabledMessageBox", resourceCulture);
            }
        }

        public static string ScriptStartDisabledMessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("ScriptStartDisabledMessageBoxTitle", resourceCulture);
            }
        }

        public static string ScriptStartDisabledToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptStartDisabledToolTip", resourceCulture);
            }
        }

        public static string ScriptStartToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptStartToolTip", resourceCulture);
            }
        }

        public static string ScriptStopButton
        {
            get
            {
                return ResourceManager.GetString("ScriptStopButton", resourceCulture);
            }
        }

        public static string ScriptStopToolTip
        {
            get
            {
                return ResourceManager.GetString("ScriptStopToolTip", resourceCulture);
            }
        }

        public static string ScriptTab
        {
            get
            {
                return ResourceManager.GetString("ScriptTab", resourceCulture);
            }
        }

        public static string ScriptTextTab
        {
            get
            {
                return ResourceManager.GetString("ScriptTextTab", resourceCulture);
            }
        }

        public static string SendButton
        {
            get
            {
                return ResourceManager.GetString("SendButton", resourceCulture);
            }
        }

        public static string SendButtonLoopToolTip
        {
            get
            {
                return ResourceManager.GetString("SendButtonLoopToolTip", resourceCulture);
            }
        }

        public static string SendButtonOnlyOnceToolTip
        {
            get
            {
                return ResourceManager.GetString("SendButtonOnlyOnceToolTip", resourceCulture);
            }
        }

        public static string SendButtonTurnOffToolTip
        {
            get
            {
                return ResourceManager.GetString("SendButtonTurnOffToolTip", resourceCulture);
            }
        }

        public static string SendSilentModeInfo
        {
            get
            {
                return ResourceManager.GetString("SendSilentModeInfo", resourceCulture);
            }
        }

        public static string SendTab
        {
            get
            {
                return ResourceManager.GetString("SendTab", resourceCulture);
            }
        }

        public static string SendToolTip
        {
            get
            {
                return ResourceManager.GetString("SendToolTip", resourceCulture);
            }
        }

        public static string SendToolTipSilent
        {
            get
            {
                return ResourceManager.GetString("SendToolTipSilent", resourceCulture);
            }
        }

        public static string Sent
        {
            get
            {
                return ResourceManager.GetString("Sent", resourceCulture);
            }
        }

        public static string SentReturning
        {
            get
            {
                return ResourceManager.GetString("SentReturning", resourceCulture);
            }
        }

        public static string SerialNumber
        {
            get
            {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }

        public static string ShortHeaderToolTip
        {
            get
            {
                return ResourceManager.GetString("ShortHeaderToolTip", resourceCulture);
            }
        }

        public static string SilentMode
        {
            get
            {
                return ResourceManager.GetString("SilentMode", resourceCulture);
            }
        }

        public static string SimplifiedOldLayout
        {
            get
            {
                return ResourceManager.GetString("SimplifiedOldLayout", resourceCulture);
            }
        }

        public static string SlideMenuArrowTooltip
        {
            get
            {
                return ResourceManager.GetString("SlideMenuArrowTooltip", resourceCulture);
            }
        }

        public static string Sorry
        {
            get
            {
                return ResourceManager.GetString("Sorry", resourceCulture);
            }
        }

        public static string Sort
        {
            get
            {
                return ResourceManager.GetString("Sort", resourceCulture);
            }
        }

        public static string StartAllButton
        {
            get
            {
                return ResourceManager.GetString("StartAllButton", resourceCulture);
            }
        }

        public static string StartAllToolTip
        {
            get
            {
                return ResourceManager.GetString("StartAllToolTip", resourceCulture);
            }
        }

        public static string StartBitLabel
        {
            get
            {
                return ResourceManager.GetString("StartBitLabel", resourceCulture);
            }
        }

        public static string StatusControlRes
        {
            get
            {
                return ResourceManager.GetString("StatusControlRes", resourceCulture);
            }
        }

        public static string StopAllButton
        {
            get
            {
                return ResourceManager.GetString("StopAllButton", resourceCulture);
            }
        }

        public static string StopBitLabel
        {
            get
            {
                return ResourceManager.GetString("StopBitLabel", resourceCulture);
            }
        }

        public static string TextControlRes
        {
            get
            {
                return ResourceManager.GetString("TextControlRes", resourceCulture);
            }
        }

        public static string TextDocuments
        {
            get
            {
                return ResourceManager.GetString("TextDocuments", resourceCulture);
            }
        }

        public static string TimeColumn
        {
            get
            {
                return ResourceManager.GetString("TimeColumn", resourceCulture);
            }
        }

        public static string TimeInterval
        {
            get
            {
                return ResourceManager.GetString("TimeInterval", resourceCulture);
            }
        }

        public static string TimePrecisionLabel
        {
            get
            {
                return ResourceManager.GetString("TimePrecisionLabel", resourceCulture);
            }
        }

        public static string TimeStampCheckBox
        {
            get
            {
                return ResourceManager.GetString("TimeStampCheckBox", resourceCulture);
            }
        }

        public static string TransmitParameterAddQuestion
        {
            get
            {
                return ResourceManager.GetString("TransmitParameterAddQuestion", resourceCulture);
            }
        }

        public static string TriggerData
        {
            get
            {
                return ResourceManager.GetString("TriggerData", resourceCulture);
            }
        }

        public static string TriggerHeader
        {
            get
            {
                return ResourceManager.GetString("TriggerHeader", resourceCulture);
            }
        }

        public static string TriggerHeaderAndData
        {
            get
            {
                return ResourceManager.GetString("TriggerHeaderAndData", resourceCulture);
            }
        }

        public static string TriggerHeaderAndRemote
        {
            get
            {
                return ResourceManager.GetString("TriggerHeaderAndRemote", resourceCulture);
            }
        }

        public static string TriggerRemote
        {
            get
            {
                return ResourceManager.GetString("TriggerRemote", resourceCulture);
            }
        }

        public static string TurnOffMaxCalculationTooltip
        {
            get
            {
                return ResourceManager.GetString("TurnOffMaxCalculationTooltip", resourceCulture);
            }
        }

        public static string TurnOffMinCalculationTooltip
        {
            get
            {
                return ResourceManager.GetString("TurnOffMinCalculationTooltip", resourceCulture);
            }
        }

        public static string TurnOnMaxCalculationTooltip
        {
            get
            {
                return ResourceManager.GetString("TurnOnMaxCalculationTooltip", resourceCulture);
            }
        }

        public static string TurnOnMinCalculationTooltip
        {
            get
            {
                return ResourceManager.GetString("TurnOnMinCalculationTooltip", resourceCulture);
            }
        }

        public static string UncheckAllButton
        {
            get
            {
                return ResourceManager.GetString("UncheckAllButton", resourceCulture);
            }
        }

        public static string Undefined
        {
            get
            {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }

        public static string Undo
        {
            get
            {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }

        public static string UniqueHeaderCheckBox
        {
            get
            {
                return ResourceManager.GetString("UniqueHeaderCheckBox", resourceCulture);
            }
        }

        public static string Unit
        {
            get
            {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }

        public static string UsageCheckBoxToolTip
        {
            get
            {
                return ResourceManager.GetString("UsageCheckBoxToolTip", resourceCulture);
            }
        }

        public static string UsedColumn
        {
            get
            {
                return ResourceManager.GetString("UsedColumn", resourceCulture);
            }
        }

        public static string ValueInputControlButtonText
        {
            get
            {
                return ResourceManager.GetString("ValueInputControlButtonText", resourceCulture);
            }
        }

        public static string VariableNameLabel
        {
            get
            {
                return ResourceManager.GetString("VariableNameLabel", resourceCulture);
            }
        }

        public static string Variables
        {
            get
            {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }

        public static string VariablesPanel
        {
            get
            {
                return ResourceManager.GetString("VariablesPanel", resourceCulture);
            }
        }

        public static string VariableTypeLabel
        {
            get
            {
                return ResourceManager.GetString("VariableTypeLabel", resourceCulture);
            }
        }

        public static string VCRedistibutible
        {
            get
            {
                return ResourceManager.GetString("VCRedistibutible", resourceCulture);
            }
        }

        public static string ViewDeleteQuestion
        {
            get
            {
                return ResourceManager.GetString("ViewDeleteQuestion", resourceCulture);
            }
        }

        public static string ViewDeleteTitle
        {
            get
            {
                return ResourceManager.GetString("ViewDeleteTitle", resourceCulture);
            }
        }

        public static string ViewNewName
        {
            get
            {
                return ResourceManager.GetString("ViewNewName", resourceCulture);
            }
        }

        public static string ViewOnCloseQuestion
        {
            get
            {
                return ResourceManager.GetString("ViewOnCloseQuestion", resourceCulture);
            }
        }

        public static string ViewSaveQuestion
        {
            get
            {
                return ResourceManager.GetString("ViewSaveQuestion", resourceCulture);
            }
        }

        public static string ViewSaveTitle
        {
            get
            {
                return ResourceManager.GetString("ViewSaveTitle", resourceCulture);
            }
        }

        public static string ViewSettings
        {
            get
            {
                return ResourceManager.GetString("ViewSettings", resourceCulture);
            }
        }

        public static string XMLDocuments
        {
            get
            {
                return ResourceManager.GetString("XMLDocuments", resourceCulture);
            }
        }
    }
}
