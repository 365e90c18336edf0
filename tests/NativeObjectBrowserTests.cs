using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.PlatformInvoke;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Xunit;

// The tests share Connect's static properties.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bralerix.AddIns.VisualStudio.NativeObjectBrowser.Tests
{
	public class ImageInformationTests
	{
		public static string SqliteImage(string runtime)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes", runtime, "native", "e_sqlite3.dll");
		}

		[Theory]
		[InlineData("win-x86")] // PE32
		[InlineData("win-x64")] // PE32+
		public void ListsTheExportTableInItsOrder(string runtime)
		{
			ImageInformation Information = new ImageInformation(SqliteImage(runtime));
			Assert.Contains("sqlite3_open", Information.Methods);
			// A PE export name table is sorted in ordinal byte order, so comparing with an ordinal
			// sort checks that the names keep the table's order.
			Assert.Equal(Information.Methods.OrderBy(Name => Name, StringComparer.Ordinal), Information.Methods);
		}

		[Fact]
		public void ImageWithoutExportTableHasNoMethods()
		{
			// Connect's assembly is a managed DLL, which is expected to have no export directory
			// and so no names.
			Assert.Empty(new ImageInformation(typeof(Connect).Assembly.Location).Methods);
		}
	}

	/// <summary>The add-in as the Visual Studio stand-in loads it from its .AddIn file.</summary>
	public class DevEnvTests
	{
		private static DevEnv.DevEnv Start(ext_ConnectMode connectMode)
		{
			return new DevEnv.DevEnv(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NativeObjectBrowser.AddIn"), connectMode);
		}

		private static BrowserDocumentControl OpenBrowser(DevEnv.DevEnv host)
		{
			host.Tools.DropDownItems[0].PerformClick();
			// Last is used because windows from earlier tests in the same process stay open with
			// the same caption.
			Form Window = Application.OpenForms.Cast<Form>().Last(Open => Open.Text == "Native Object Browser");
			Assert.True(Window.Visible);
			return Assert.IsType<BrowserDocumentControl>(Window.Controls[0]);
		}

		[Theory]
		[InlineData(ext_ConnectMode.ext_cm_AfterStartup, "Welcome to the Native Object Browser for Microsoft Visual Studio")]
		[InlineData(ext_ConnectMode.ext_cm_UISetup, "")]
		public void ConnectionAddsTheToolsCommand(ext_ConnectMode connectMode, string output)
		{
			DevEnv.DevEnv Host = Start(connectMode);
			// Trim drops the newline that follows the welcome line. In UISetup mode nothing is
			// written, yet the command is still added.
			Assert.Equal(output, Host.Output.Text.Trim());
			Assert.Equal("Native Object Browser", Host.Tools.DropDownItems.Cast<ToolStripItem>().Single().Text);
		}

		[Fact]
		public void CommandsOfOtherNamesAreLeftAlone()
		{
			IDTCommandTarget AddIn = (IDTCommandTarget)Start(ext_ConnectMode.ext_cm_AfterStartup).AddIn;
			string OtherName = typeof(Connect).FullName + ".Other";
			vsCommandStatus Status = vsCommandStatus.vsCommandStatusUnsupported;
			object Text = null, In = null, Out = null;
			// Handled starts as true, so the assertion shows that Exec set it to false.
			bool Handled = true;
			int WindowCount = Application.OpenForms.Count;
			AddIn.QueryStatus(OtherName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref Status, ref Text);
			AddIn.Exec(OtherName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref In, ref Out, ref Handled);
			Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, Status);
			Assert.False(Handled);
			// An unchanged count of open forms shows that no tool window was created for the other
			// name.
			Assert.Equal(WindowCount, Application.OpenForms.Count);
		}

		[Fact]
		public void BrowserWindowListsExportedFunctionsAndReportsErrors()
		{
			DevEnv.DevEnv Host = Start(ext_ConnectMode.ext_cm_AfterStartup);
			BrowserDocumentControl Browser = OpenBrowser(Host);
			TreeView Images = Browser.Controls.OfType<TreeView>().Single();
			Browser.OpenImage(ImageInformationTests.SqliteImage("win-x86"));
			Browser.OpenImage(ImageInformationTests.SqliteImage("win-x64"));
			// The .config file is text with no MZ signature, so reading it fails. Its error is
			// written to Output through the pane, and no third node is added.
			Browser.OpenImage(typeof(DevEnv.DevEnv).Assembly.Location + ".config");
			Assert.Contains("Error: No MZ signature", Host.Output.Text);
			Assert.Equal(2, Images.Nodes.Count);
			Assert.All(Images.Nodes.Cast<TreeNode>(), Image => Assert.Contains(Image.Nodes.Cast<TreeNode>(), Function => Function.Text == "sqlite3_open"));

			// Choosing the second image's first function should put the second image's information
			// in the grid, because AfterSelect uses a function node's parent.
			Images.SelectedNode = Images.Nodes[1].Nodes[0];
			ImageInformation Selected = (ImageInformation)Browser.Controls.OfType<PropertyGrid>().Single().SelectedObject;
			Assert.Equal(ImageInformationTests.SqliteImage("win-x64"), Selected.Image.FullName);
		}
	}
}
