using EnvDTE;
using EnvDTE80;

namespace Bralerix.AddIns.VisualStudio.NativeObjectBrowser
{
	public static class OutputWindows
	{
		public static OutputWindowPane CreateOutputPane(DTE2 application, string paneName)
		{
			return application.ToolWindows.OutputWindow.OutputWindowPanes.Add(paneName);
		}

		/// <summary>
		/// Writes nothing while the pane is unset, as when the add-in is loaded at startup.
		/// </summary>
		public static void WriteLine(OutputWindowPane pane, string message)
		{
			if (pane != null)
				pane.OutputString(message + System.Environment.NewLine);
		}
	}
}
