/*
 * The script editor. While it is loaded it attaches the two line followers to the runner of its
 * ScriptViewModel: ScriptScrollFollower scrolls scriptScrollViewer to the running line, and
 * TextPointerManager writes pointerTextBox so its last line is the running one. They hold a timer
 * and a runner subscription each, so they are disposed on unload and on a DataContext change.
 */
using System.Windows.Controls;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public partial class ScriptUserControl : UserControl
    {
        #region Fields
        private ScriptScrollFollower scriptScrollFollower;
        private TextPointerManager textPointerManager;
        #endregion

        #region Constructor
        public ScriptUserControl()
        {
            InitializeComponent();
            Loaded += (sender, e) => AttachFollowers();
            Unloaded += (sender, e) => DetachFollowers();
            DataContextChanged += (sender, e) =>
            {
                if (IsLoaded)
                    AttachFollowers();
            };
        }
        #endregion

        #region Methods
        /// <summary>
        /// Nothing is attached when the runner is not a StandardScriptRunner, the only runner that
        /// reports its command number.
        /// </summary>
        private void AttachFollowers()
        {
            DetachFollowers();
            var mainViewModel = DataContext as MainViewModel;
            var runner = mainViewModel != null && mainViewModel.ScriptViewModel != null
                ? mainViewModel.ScriptViewModel.ScriptRunner as StandardScriptRunner
                : null;
            if (runner == null)
                return;
            pointerTextBox.Text = string.Empty;
            double lineHeight = scriptTextBox.FontSize * scriptTextBox.FontFamily.LineSpacing;
            scriptScrollFollower = new ScriptScrollFollower(runner, scriptScrollViewer, lineHeight);
            textPointerManager = new TextPointerManager(runner, pointerTextBox);
        }

        private void DetachFollowers()
        {
            if (scriptScrollFollower != null)
                scriptScrollFollower.Dispose();
            if (textPointerManager != null)
                textPointerManager.Dispose();
            scriptScrollFollower = null;
            textPointerManager = null;
        }
        #endregion
    }
}
