/*
 * Runs a Visual Studio add-in that adds a "Native Object Browser" command to the Tools menu and
 * opens a tool window hosting BrowserDocumentControl when that command runs. The host calls
 * OnConnection first, which stores the DTE2 and AddIn objects in static properties. The static
 * helpers InitializeOutputPane, InitializeCommandBars and WriteLine read those properties, so they
 * must be set before any helper runs. QueryStatus and Exec both match the same full command name
 * built from the Actions enum. Exceptions in the event methods are caught and written to the
 * output pane through WriteLine.
 */
using System.ComponentModel;

using Extensibility;
using System;
using EnvDTE;
using EnvDTE80;

using EventArgs = System.EventArgs;
using Microsoft.Win32;
using Microsoft.VisualStudio.CommandBars;

namespace Bralerix.AddIns.VisualStudio.NativeObjectBrowser
{
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    public partial class Connect : Component, IDTExtensibility2, IDTCommandTarget
    {
		/// <summary>
		/// Designer container; Dispose releases it only when it is non-null.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Enumerations
		/// <summary>
		/// Each member's name, via ToString, becomes a command name that is registered in
		/// InitializeCommandBars and matched in QueryStatus and Exec.
		/// </summary>
		public enum Actions
		{
			ShowNativeObjectBrowserWindow
		}
		#endregion

		#region Properties
		/// <summary>
		/// These are static, so all Connect instances share them and the most recent OnConnection
		/// call overwrites them.
		/// </summary>
		public static DTE2 ApplicationObject { get; set; }
		public static AddIn AddInInstance { get; set;}
		public static EnvDTE80.Window2 BrowserWindow { get; set; }
		public static EnvDTE.OutputWindowPane AddInOutputPane { get; set; }
		#endregion

		#region Construction & Initialization

		public Connect()
        {            
			InitializeComponent();
        }

		/// <summary>
		/// Supports the Designer, do not remove
		/// </summary>
		public Connect(System.ComponentModel.IContainer container)
		{
			// Adding this component to the container lets the container dispose it along with its
			// other components.
			container.Add(this);
			InitializeComponent();
		}
	   
		#endregion

		#region  Events

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                // Either cast throws InvalidCastException if the host passes another type; the
                // catch below reports the message instead of letting it escape.
                ApplicationObject = (DTE2)application;
                AddInInstance = (EnvDTE.AddIn)addInInst;

                // After startup the output pane and the command are both set up; in UI setup only
                // the command is registered; startup and any other mode do nothing here.
                switch (connectMode)
                {
                    case ext_ConnectMode.ext_cm_AfterStartup:
                        InitializeOutputPane();
                        InitializeCommandBars();
                        break;
                    case ext_ConnectMode.ext_cm_UISetup:
                        InitializeCommandBars();
                        break;
                    case ext_ConnectMode.ext_cm_Startup:
                    default:
                        // Nothing to do
                        break;
                }

            }
            catch (Exception ex)
            {
                WriteLine(ex.Message);
            }
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        /// <summary>
        /// Only the no-text request sets status, and only for this add-in's command; every other
        /// request leaves status as the host passed it.
        /// </summary>
        public void QueryStatus(string commandName,
            vsCommandStatusTextWanted neededText,
            ref vsCommandStatus status,
            ref object commandText)
        {
            try
            {
                switch (neededText)
                {
                    case vsCommandStatusTextWanted.vsCommandStatusTextWantedNone:
                        // The expected name is the namespace plus ".Connect." plus the enum name,
                        // e.g.
                        // "Bralerix.AddIns.VisualStudio.NativeObjectBrowser.Connect.ShowNativeObjectBrowserWindow".
                        if (commandName == typeof(Connect).Namespace + ".Connect." + Actions.ShowNativeObjectBrowserWindow)                          
                            status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
                        break;
                    case vsCommandStatusTextWanted.vsCommandStatusTextWantedStatus:
                    case vsCommandStatusTextWanted.vsCommandStatusTextWantedName:
                    default:
                        // Nothing to do
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteLine("Error: " + ex.Message);
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            try
            {
                // This stays false for any command this add-in doesn't own, so the host can route
                // that command elsewhere.
                handled = false;
                // CreateToolWindow2 takes this argument by ref.
                object Dummy = null;

                switch (executeOption)
                {
                    case vsCommandExecOption.vsCommandExecOptionDoDefault:
						if (commandName == typeof(Connect).Namespace + ".Connect." + Actions.ShowNativeObjectBrowserWindow)
                        {
                            handled = true;

                            // The host creates the control from the assembly path and the full
                            // type name; each Exec call creates the window again and replaces
                            // BrowserWindow.
                            BrowserWindow = (EnvDTE80.Window2)((EnvDTE80.Windows2)ApplicationObject.Windows).CreateToolWindow2(
                                AddInInstance,
                                System.Reflection.Assembly.GetAssembly(typeof(BrowserDocumentControl)).Location,
                                typeof(BrowserDocumentControl).FullName, 
                                "Native Object Browser", 
                                "{910060ED-6111-4d69-BD45-97BF285837DF}", 
                                ref Dummy);
                                                        
                            // The window stays hidden until Visible is set.
                            BrowserWindow.Visible = true;
                        }

                        break;
                    case vsCommandExecOption.vsCommandExecOptionPromptUser:
                    case vsCommandExecOption.vsCommandExecOptionShowHelp:
                    default:
                        // Nothing to do
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteLine("Error: " + ex.Message);
            }
        }
 
        /// <summary>
        /// The pane has to exist before WriteLine is called, because WriteLine writes to
        /// AddInOutputPane.
        /// </summary>
        public static void InitializeOutputPane()
        {
            string PaneName = "Native Object Browser for Microsoft Visual Studio";

            AddInOutputPane = OutputWindows.CreateOutputPane(ApplicationObject, PaneName);

            // Writes "Welcome to the Native Object Browser for Microsoft Visual Studio" followed
            // by an empty line.
            WriteLine(string.Format("Welcome to the {0}", PaneName));
            WriteLine(@"");
        }

        public static void InitializeCommandBars()
        {
            // The empty array passes no context GUIDs to AddNamedCommand2.
            object[] ContextGuids = new object[] { };
            // The command starts out supported and enabled, the same flags QueryStatus reports for
            // it later.
            Command BrowserCommand = ((Commands2)ApplicationObject.Commands).AddNamedCommand2(AddInInstance,
                Actions.ShowNativeObjectBrowserWindow.ToString(), "Native Object Browser", "Native Object Browser", true, 59, ref ContextGuids,
                (int)(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled),
                (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);

            // The command goes on the menu bar's Tools menu.
            CommandBarPopup ToolsPopup = (CommandBarPopup)((CommandBars)ApplicationObject.CommandBars)["MenuBar"].Controls["Tools"];
            // Position 1 puts the button first on the Tools menu's command bar.
            BrowserCommand.AddControl(ToolsPopup.CommandBar, 1);
        }

        /// <summary>
        /// Every message goes to whichever pane AddInOutputPane holds at the time of the call.
        /// </summary>
        public static void WriteLine(string message)
        {
            OutputWindows.WriteLine(AddInOutputPane, message);
        }
        #endregion

		#region IDisposable Members
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}
		#endregion
        
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
    }
}
