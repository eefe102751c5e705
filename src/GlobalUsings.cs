/*
 * The script model (Calmelia.CanSnifferModel) has its own ICommand. A file that imports both that
 * namespace and System.Windows.Input at file level (Commands.cs) means the WPF one: this alias,
 * resolved before those imports, says so. Files that import Calmelia.CanSnifferModel inside their
 * namespace (ScriptErrorMarker.cs) still get the script ICommand.
 */
global using ICommand = System.Windows.Input.ICommand;
